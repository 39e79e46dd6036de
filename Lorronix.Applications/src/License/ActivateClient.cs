/*
 * Posts an activation update as JSON to the licence server and reads the token from the JSON
 * answer. Any non-success status throws ApiException with the numeric status and, when
 * ReadResponseAsString is set, the response body.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace Lorronix.Applications.License;

public interface IActivateClient
{
    Task<ActivationResponse> UpdateAsync(ActivationUpdateRequest body, CancellationToken cancellationToken);
}

public class ActivationUpdateRequest
{
    public string Version { get; set; } = null!;
    public string MachineId { get; set; } = null!;
}

public class ActivationResponse
{
    public string? Token { get; set; }
}

public class ApiException(int statusCode, string? response) : Exception($"The licence server answered {statusCode}: {response}")
{
    public int StatusCode { get; } = statusCode;
    public string? Response { get; } = response;
}

/// <summary>
/// Client of the licence server's activation API (POST api/activation/update).
/// </summary>
public class ActivateClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions) : IActivateClient
{
    /// <summary>
    /// False by default, which leaves ApiException.Response null.
    /// </summary>
    public bool ReadResponseAsString { get; set; }

    public async Task<ActivationResponse> UpdateAsync(ActivationUpdateRequest body, CancellationToken cancellationToken)
    {
        // The relative path is resolved against the HttpClient's base address, and disposing the
        // response releases the connection.
        using var response = await httpClient.PostAsJsonAsync("api/activation/update", body, jsonSerializerOptions, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            // Example: a 409 answer throws ApiException(409, body or null).
            throw new ApiException((int)response.StatusCode, ReadResponseAsString ? await response.Content.ReadAsStringAsync(cancellationToken) : null);
        }

        return (await response.Content.ReadFromJsonAsync<ActivationResponse>(jsonSerializerOptions, cancellationToken))!;
    }
}
