using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Lorronix.Library.Services.Communication;
using Lorronix.Metadata.Applications;

namespace Lorronix.Monitor.Library.Communication;

// Typed clients of the control server's REST API (api/Account, api/Equipments, api/Applications,
// api/Notifications, api/RoomPlayerScenes).

public class ApiException(int statusCode, string? response)
    : Exception($"The HTTP status code of the response was not expected ({statusCode}).")
{
    public int StatusCode { get; } = statusCode;

    public string? Response { get; } = response;
}

/// <summary>
/// Owns both the content stream and the HTTP response; the caller must dispose it to release the
/// connection.
/// </summary>
public sealed class FileResponse(Stream stream, IDisposable response) : IDisposable
{
    public Stream Stream { get; } = stream;

    public void Dispose()
    {
        Stream.Dispose();
        response.Dispose();
    }
}

public class LoginViewModel
{
    public string? ClientId { get; set; }

    public string? MachineName { get; set; }
}

public class ApplicationResponse
{
    /// <summary>
    /// null! only silences nullability; a property missing from the JSON still leaves it null.
    /// </summary>
    public ApplicationMetadata Metadata { get; set; } = null!;

    public string FilePath { get; set; } = null!;

    public ulong Timestamp { get; set; }
}

public abstract class ApiClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions)
{
    public bool ReadResponseAsString { get; set; }

    public void SetUri(Uri uri) => httpClient.BaseAddress = uri;

    protected async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, HttpContent? content, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, path) { Content = content };
        // Only headers are awaited, so the body is unread and whoever receives the response must
        // dispose it.
        var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            // The error body is read into the exception before the response is disposed.
            using (response)
            {
                throw new ApiException((int)response.StatusCode, await response.Content.ReadAsStringAsync(cancellationToken));
            }
        }

        return response;
    }

    protected async Task<T> ReadAsync<T>(HttpMethod method, string path, object? body, CancellationToken cancellationToken)
    {
        // A null body sends no content at all.
        using var response = await SendAsync(method, path, body is null ? null : JsonContent.Create(body, options: jsonSerializerOptions), cancellationToken);
        // A JSON "null" body yields null despite the non-nullable return type.
        return ReadResponseAsString
            ? JsonSerializer.Deserialize<T>(await response.Content.ReadAsStringAsync(cancellationToken), jsonSerializerOptions)!
            : (await response.Content.ReadFromJsonAsync<T>(jsonSerializerOptions, cancellationToken))!;
    }
}

public interface IAccountClient
{
    void SetUri(Uri uri);

    Task<string> LoginAsync(LoginViewModel body, CancellationToken cancellationToken);
}

public class AccountClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions)
    : ApiClient(httpClient, jsonSerializerOptions), IAccountClient
{
    public Task<string> LoginAsync(LoginViewModel body, CancellationToken cancellationToken)
        => ReadAsync<string>(HttpMethod.Post, "api/Account/login", body, cancellationToken);
}

public interface IEquipmentsClient
{
    void SetUri(Uri uri);

    Task<EquipmentDiscoverResponse> GetEquipmentAsync(string machineName, CancellationToken cancellationToken);
}

public class EquipmentsClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions)
    : ApiClient(httpClient, jsonSerializerOptions), IEquipmentsClient
{
    public Task<EquipmentDiscoverResponse> GetEquipmentAsync(string machineName, CancellationToken cancellationToken)
        => ReadAsync<EquipmentDiscoverResponse>(HttpMethod.Get, "api/Equipments/" + Uri.EscapeDataString(machineName), null, cancellationToken);
}

public interface IApplicationsClient
{
    void SetUri(Uri uri);

    Task<ApplicationResponse> GetApplicationAsync(string identifier, CancellationToken cancellationToken);
}

public class ApplicationsClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions)
    : ApiClient(httpClient, jsonSerializerOptions), IApplicationsClient
{
    public Task<ApplicationResponse> GetApplicationAsync(string identifier, CancellationToken cancellationToken)
        => ReadAsync<ApplicationResponse>(HttpMethod.Get, "api/Applications/" + Uri.EscapeDataString(identifier), null, cancellationToken);
}

public interface INotificationsClient
{
    void SetUri(Uri uri);

    Task HandleAsync(string data, CancellationToken cancellationToken);
}

public class NotificationsClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions)
    : ApiClient(httpClient, jsonSerializerOptions), INotificationsClient
{
    /// <summary>
    /// Only the status matters; the response is disposed at once without reading its body.
    /// </summary>
    public async Task HandleAsync(string data, CancellationToken cancellationToken)
        => (await SendAsync(HttpMethod.Post, "api/Notifications", new StringContent(data, System.Text.Encoding.UTF8, "application/json"), cancellationToken)).Dispose();
}

public interface IRoomPlayerScenesClient
{
    void SetUri(Uri uri);

    Task<FileResponse> GetNativeAssembliesAsync(CancellationToken cancellationToken);
}

public class RoomPlayerScenesClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions)
    : ApiClient(httpClient, jsonSerializerOptions), IRoomPlayerScenesClient
{
    public async Task<FileResponse> GetNativeAssembliesAsync(CancellationToken cancellationToken)
    {
        var response = await SendAsync(HttpMethod.Get, "api/RoomPlayerScenes/nativeAssemblies", null, cancellationToken);
        // The response is not disposed here; ownership passes to FileResponse along with the
        // stream.
        return new FileResponse(await response.Content.ReadAsStreamAsync(cancellationToken), response);
    }
}
