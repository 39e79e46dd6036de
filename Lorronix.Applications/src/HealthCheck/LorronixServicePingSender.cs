/*
 * Checks whether a remote service answers by sending one HTTP GET to a fixed URI, using a named
 * client that it creates from the factory on each call, and turns the outcome into a FluentResults
 * result. Subclasses supply only the client name and URI. Any success status gives Ok. Any other
 * status, or any exception (including cancellation), gives a failed result instead of throwing.
 */
using FluentResults;

using Lorronix.Library.HealthCheck;

namespace Lorronix.Applications.HealthCheck;

public abstract class LorronixServicePingSender : IPingSender
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly string _clientName;
    private readonly Uri _uri;

    protected LorronixServicePingSender(
        IHttpClientFactory httpClientFactory,
        string clientName,
        Uri uri
    )
    {
        _httpClientFactory = httpClientFactory;
        _clientName = clientName;
        _uri = uri;
    }

    public async Task<ResultBase> Ping(CancellationToken cancellationToken)
    {
        try
        {
            using var client =
                _httpClientFactory.CreateClient(_clientName);
            var response = await client.GetAsync(_uri, cancellationToken);

            return response.IsSuccessStatusCode ? Result.Ok() : Result.Fail("Error when pinging");
        }
        catch
        {
            return Result.Fail("Unhandled error when pinging");
        }
    }
}
