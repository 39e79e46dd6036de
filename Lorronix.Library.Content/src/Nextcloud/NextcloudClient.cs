/*
 * Talks to the Nextcloud server over the named client: the current-user check, the start of a
 * login flow, and polling for the credentials it grants. GetLoginRequestResponse supplies the poll
 * token and endpoint that PollForCredentials takes. HTTP failures come back as failed results
 * built by Fail, which logs the URI and status and stores the status code as error metadata.
 * Transport errors and cancellation still throw.
 */
using System.Net;
using System.Net.Http.Json;
using FluentResults;
using Microsoft.Extensions.Logging;
using Lorronix.Library.Content.Nextcloud.DataModel;
using Lorronix.Library.Content.Serialization;

namespace Lorronix.Library.Content.Nextcloud;

/// <summary>
/// Nextcloud login flow v2 and the current-user check, through the "NextcloudHttpClient" client,
/// created per call so that it carries the current app password.
/// </summary>
internal sealed class NextcloudClient(IHttpClientFactory httpClientFactory, ILogger<NextcloudClient> logger) : INextcloudClient
{
    /// <summary>
    /// One second between polls, so waiting 30 seconds for the user costs about 30 requests.
    /// </summary>
    private static readonly TimeSpan s_pollInterval = TimeSpan.FromSeconds(1);

    public async Task<ResultBase> IsAuthorized(CancellationToken cancellationToken)
    {
        using var httpClient = httpClientFactory.CreateClient(Constants.NextcloudHttpClientName);
        using var request = new HttpRequestMessage(HttpMethod.Get, "ocs/v2.php/cloud/user");
        // The Nextcloud OCS API expects this header on its requests.
        request.Headers.Add("OCS-APIRequest", "true");
        using var response = await httpClient.SendAsync(request, cancellationToken);

        return response.IsSuccessStatusCode ? Result.Ok() : Fail(response);
    }

    public async Task<Result<LoginRequestResponse>> GetLoginRequestResponse(CancellationToken cancellationToken)
    {
        using var httpClient = httpClientFactory.CreateClient(Constants.NextcloudHttpClientName);
        // An empty POST opens the flow; the answer carries the poll token and endpoint plus the
        // login address for the browser.
        using var response = await httpClient.PostAsync("index.php/login/v2", null, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            return Fail(response);
        }

        var login = await response.Content.ReadFromJsonAsync(ContentJsonSerializerContext.Default.NextcloudLoginRequestResponse, cancellationToken);
        return Result.Ok(new LoginRequestResponse(new LoginPoll(login!.Poll.Token, login.Poll.Endpoint), login.Login));
    }

    /// <summary>
    /// Polls until the user has granted access in the browser (the endpoint answers 404 until
    /// then), or until cancellation.
    /// </summary>
    public async Task<Result<CredentialsResponse>> PollForCredentials(string endpoint, string token, CancellationToken cancellationToken)
    {
        using var httpClient = httpClientFactory.CreateClient(Constants.NextcloudHttpClientName);
        while (true)
        {
            using var response = await httpClient.PostAsync(endpoint,
                new FormUrlEncodedContent([new KeyValuePair<string, string>("token", token)]), cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                var credentials = await response.Content.ReadFromJsonAsync(ContentJsonSerializerContext.Default.NextcloudCredentialsResponse, cancellationToken);
                return Result.Ok(new CredentialsResponse(credentials!.LoginName, credentials.AppPassword));
            }

            // 404 means access is not granted yet; any other status, such as 403 or 500, ends
            // polling with a failure.
            if (response.StatusCode != HttpStatusCode.NotFound)
            {
                return Fail(response);
            }

            // Cancellation during the wait throws out of the loop instead of returning a failed
            // result.
            await Task.Delay(s_pollInterval, cancellationToken);
        }
    }

    private Result Fail(HttpResponseMessage response)
    {
        logger.LogError("Nextcloud request failed: [Uri = {Uri}] [StatusCode = {StatusCode}]", response.RequestMessage?.RequestUri, response.StatusCode);
        // The error message is the reason phrase, else the status name such as "NotFound", and the
        // metadata holds the number, such as 404.
        return Result.Fail(new Error(response.ReasonPhrase ?? response.StatusCode.ToString())
            .WithMetadata(Constants.StatusCodeMetadataName, (int)response.StatusCode));
    }
}
