/*
 * Talks to a Keycloak realm over HTTP: it logs in with a password grant, refreshes tokens, and
 * reads or updates custom attributes on the current account. Every public method first runs realm
 * discovery, which fetches the realm document and caches the token and account endpoints in two
 * fields that later calls reuse. Token requests are form posts whose JSON reply is deserialized
 * even on a failing status, so error fields reach the caller. Discovery and account requests
 * instead log the body and throw. Attribute writes are read-modify-write: the whole account is
 * fetched, changed and posted back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Identity.Exceptions;
using Lorronix.Library.Identity.Keycloak.DataModel;
using Lorronix.Library.Serialization;

/// <summary>
/// https://www.keycloak.org/docs-api/latest/rest-api/index.html
/// </summary>
namespace Lorronix.Library.Identity.Keycloak;

internal class AuthClient : IAuthClient, IDisposable
{
    /// <summary>
    /// Error code in a refresh reply that RefreshAccessToken turns into an exception; it is
    /// compared case-insensitively.
    /// </summary>
    private const string InvalidGrantError = "invalid_grant";

    private readonly HttpClient _httpClient;
    private readonly ISerializer _jsonSerializer;
    private readonly IdentityOptions _identityOptions;

    private readonly ILogger<AuthClient> _logger;

    /// <summary>
    /// Both endpoints stay null until the first successful discovery and are then reused for the
    /// life of the instance.
    /// </summary>
    private Uri? _tokenServiceEndpoint;
    private Uri? _accountServiceEndpoint;

    public AuthClient(HttpClient httpClient, ILogger<AuthClient> logger, ISerializationService serializationService, IOptions<IdentityOptions> identityOptionsAccessor)
    {
        this._httpClient = httpClient;
        this._logger = logger;
        this._jsonSerializer = serializationService.GetJsonSerializer();
        this._identityOptions = identityOptionsAccessor.Value;
    }

    public async Task<LoginResponse> Login(string username, string password, CancellationToken cancellationToken)
    {
        this._logger.LogInformation("Start login into keycloak with user: {UserName}", username);

        await this.TryToPerformRealmServicesDiscovery(cancellationToken);

        FormUrlEncodedContent content = this.LoginAttributes(username, password);

        HttpResponseMessage response = await this._httpClient.PostAsync(this._tokenServiceEndpoint, content, cancellationToken);

        // A failing status is only logged here, not thrown, so the JSON error body is still parsed
        // below and its Error field decides the outcome for the caller.
        if (!response.IsSuccessStatusCode)
        {
            string errorResult = await response.Content.ReadAsStringAsync(cancellationToken);
            this._logger.LogError("Login error: {Error}", errorResult);
        }

        return await this.ReadHttpResponse<LoginResponse>(response, cancellationToken);
    }

    public async Task<LoginResponse> RefreshAccessToken(string? refreshToken, CancellationToken cancellationToken)
    {
        await this.TryToPerformRealmServicesDiscovery(cancellationToken);

        FormUrlEncodedContent content = this.RefreshTokenAttributes(refreshToken);

        HttpResponseMessage response = await this._httpClient.PostAsync(this._tokenServiceEndpoint!, content, cancellationToken);

        if (!response.IsSuccessStatusCode)
        {
            string errorResult = await response.Content.ReadAsStringAsync(cancellationToken);
            this._logger.LogError("Refresh access token error: {Error}", errorResult);
        }

        LoginResponse result = await this.ReadHttpResponse<LoginResponse>(response, cancellationToken);

        // Only invalid_grant throws; any other error is returned in the response for the caller to
        // inspect, as RefreshAccessTokenService does.
        if (!String.IsNullOrEmpty(result.Error) && result.Error.Equals(InvalidGrantError, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidAuthorizationException($"Couldn't refresh AccessToken: Identity Service authorization failed. Description: {result.ErrorDescription}");
        }

        return result;
    }

    /// <summary>
    /// Builds the password-grant form body with the configured client id; the password travels in
    /// the body, not the URL.
    /// </summary>
    private FormUrlEncodedContent LoginAttributes(string username, string password)
    {
        return new FormUrlEncodedContent(new[]
        {
            new KeyValuePair<string, string>("grant_type", "password"),
            new KeyValuePair<string, string>("client_id", this._identityOptions.ClientId),
            new KeyValuePair<string, string>("username", username),
            new KeyValuePair<string, string>("password", password)
        });
    }

    private FormUrlEncodedContent RefreshTokenAttributes(string? refreshToken)
    {
        return new FormUrlEncodedContent(new[]
        {
            new KeyValuePair<string, string>("grant_type", "refresh_token"),
            new KeyValuePair<string, string>("client_id", this._identityOptions.ClientId),
            new KeyValuePair<string, string>("refresh_token", refreshToken!)
        });
    }

    private async Task TryToPerformRealmServicesDiscovery(CancellationToken cancellationToken)
    {
        // Discovery is skipped once both endpoints are set; if it fails, both fields stay null and
        // the next call tries again.
        if (this._tokenServiceEndpoint != null && this._accountServiceEndpoint != null)
        {
            return;
        }

        // Uri resolution keeps the base path only when Url ends with a slash: a base path of
        // /auth/ gives /auth/realms/{Realm}, while /auth gives /realms/{Realm}.
        Uri endpointUri = new Uri(this._identityOptions.Url, $"realms/{this._identityOptions.Realm}");

        HttpResponseMessage response = await this._httpClient.GetAsync(endpointUri, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            string errorResult = await response.Content.ReadAsStringAsync(cancellationToken);
            this._logger.LogError("Perform realms services discovery error: {Error}", errorResult);
        }

        // Throws HttpRequestException after logging, so a failing discovery aborts the calling
        // operation; IdentityService.Login maps that exception to ConnectionError.
        response.EnsureSuccessStatusCode();

        RealmResponse? realmInfo = await this.ReadHttpResponse<RealmResponse>(response, cancellationToken);

        // The realm document gives base service URLs; the token endpoint appends /token and the
        // account endpoint gets a trailing slash.
        this._tokenServiceEndpoint = new Uri(realmInfo.TokenService + "/token");
        this._accountServiceEndpoint = new Uri(realmInfo.AccountService + "/");
    }

    /// <summary>
    /// Deserializes the response body as JSON with the injected serializer, whatever the status
    /// code.
    /// </summary>
    private async Task<T> ReadHttpResponse<T>(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        var utf8Json = await response.Content.ReadAsStreamAsync(cancellationToken);

        T realmInfo = await this._jsonSerializer.DeserializeAsync<T>(utf8Json, cancellationToken);
        return realmInfo;
    }

    public async Task<IDictionary<string, string>> ReadAttributes(IEnumerable<string> attributeNames, CancellationToken cancellationToken)
    {
        AccountRepresentation userInfo = await this.ReadUserInfo(cancellationToken);

        // Keys are ordinal; a name repeated in attributeNames makes Add throw ArgumentException.
        IDictionary<string, string> result = new Dictionary<string, string>(StringComparer.Ordinal);

        foreach (string name in attributeNames)
        {
            // Names the account lacks are skipped, so the result may hold fewer entries than
            // requested, or none when the account has no attributes.
            if (userInfo.Attributes != null &&
                userInfo.Attributes.AdditionalProperties.TryGetValue(name, out JsonElement attributeValue))
            {
                // Attribute values are stored as JSON arrays, the same shape WriteAttributes
                // produces.
                if (attributeValue.ValueKind != JsonValueKind.Array)
                {
                    throw new NotSupportedException("Keycloak attribute should be an array.");
                }

                // Only the first array element is returned, e.g. ["a","b"] yields "a"; an empty
                // array makes First throw InvalidOperationException.
                var value = attributeValue.EnumerateArray().First().GetString();

                result.Add(name, value);
            }
        }

        return result;
    }

    public async Task WriteAttributes(IDictionary<string, string> attributes, CancellationToken cancellationToken)
    {
        AccountRepresentation userInfo = await this.ReadUserInfo(cancellationToken);

        // An account without attributes gets an empty attribute object so that new values can be
        // added.
        userInfo.Attributes ??= new UserProfileAttributesRepresentation(Array.Empty<string>());

        foreach ((string name, string value) in attributes)
        {
            // Each value is wrapped in a one-element array, matching what ReadAttributes expects;
            // existing keys are overwritten and attributes not named are kept as read.
            userInfo.Attributes.AdditionalProperties[name] = JsonSerializer.SerializeToElement(new[] { value });
        }

        await this.WriteUserInfo(userInfo, cancellationToken);
    }

    /// <summary>
    /// Fetches the current account from the account endpoint; a failing status is logged and then
    /// thrown as HttpRequestException.
    /// </summary>
    private async Task<AccountRepresentation> ReadUserInfo(CancellationToken cancellationToken)
    {
        await this.TryToPerformRealmServicesDiscovery(cancellationToken);

        HttpResponseMessage response = await this._httpClient.GetAsync(this._accountServiceEndpoint, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            string errorResult = await response.Content.ReadAsStringAsync(cancellationToken);
            this._logger.LogError("Read user info error: {Error}", errorResult);
        }

        response.EnsureSuccessStatusCode();

        var result = await this.ReadHttpResponse<AccountRepresentation>(response, cancellationToken);
        return result;
    }

    /// <summary>
    /// Posts the whole account representation back as UTF-8 JSON, so fields the caller did not
    /// change are sent as they were read.
    /// </summary>
    private async Task WriteUserInfo(AccountRepresentation accountRepresentation, CancellationToken cancellationToken)
    {
        await this.TryToPerformRealmServicesDiscovery(cancellationToken);

        var content = new StringContent(this._jsonSerializer.Serialize(accountRepresentation), Encoding.UTF8, "application/json");

        HttpResponseMessage response = await this._httpClient.PostAsync(this._accountServiceEndpoint, content, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            string errorResult = await response.Content.ReadAsStringAsync(cancellationToken);
            this._logger.LogError("Write user info error: {Error}", errorResult);
        }

        response.EnsureSuccessStatusCode();
    }

    #region IDisposable

    private bool _disposedValue;

    /// <inheritdoc />
    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        this.Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes the HttpClient once; the flag makes repeated Dispose calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!this._disposedValue)
        {
            if (disposing)
            {
                this._httpClient.Dispose();
            }

            this._disposedValue = true;
        }
    }

    #endregion
}
