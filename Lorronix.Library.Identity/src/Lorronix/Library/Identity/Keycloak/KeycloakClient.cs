/*
 * Reads and writes custom user attributes through the Keycloak account service. Each public call
 * first fetches realm info from the identity base URL plus the configured realm endpoint to learn
 * the account-service URL, then GETs the account. A write changes the account's attributes and
 * POSTs the whole object back. Every HTTP step runs inside SafeRequest, so thrown exceptions
 * return as logged failures, and a non-success status becomes a failure whose message is the
 * response body. The injected HttpClient is disposed with this instance.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using FluentResults;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Identity.Keycloak.DataModel;
using Lorronix.Library.Identity.Serialization;
using Lorronix.Library.Serialization.Json;

namespace Lorronix.Library.Identity.Keycloak;

using System.Threading;
using System.Threading.Tasks;
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;

internal class KeycloakClient : IKeycloakClient, IDisposable
{
    /// <summary>
    /// Used both as the log message and as the message of the returned error.
    /// </summary>
    private const string UnhandledError = "Unhandled error";

    /// <summary>
    /// Awaits the callback and turns any exception, cancellation included, into a logged failure
    /// caused by that exception, so callers get a failed result instead of a throw.
    /// </summary>
    internal async Task<ResultBase> SafeRequest(Func<Task<ResultBase>> callback)
    {
        try
        {
            return await callback();
        }
        catch (Exception error)
        {
            _logger.LogError(error, UnhandledError);
            return Result.Fail(new Error(UnhandledError).CausedBy(error));
        }
    }

    /// <summary>
    /// Typed twin of the overload above; the untyped failure from Result.Fail converts implicitly
    /// to the typed result.
    /// </summary>
    internal async Task<Result<TValue>> SafeRequest<TValue>(Func<Task<Result<TValue>>> callback)
    {
        try
        {
            return await callback();
        }
        catch (Exception error)
        {
            _logger.LogError(error, UnhandledError);
            return Result.Fail(new Error(UnhandledError).CausedBy(error));
        }
    }

    private bool _disposedValue;
    /// <summary>
    /// Disposed by this instance in Dispose.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly ILogger<KeycloakClient> _logger;
    private readonly ISystemTextJsonSerializer _systemTextJsonSerializer;
    private readonly IdentityOptions _identityOptions;
    private readonly KeycloakClientOptions _keycloakClientOptions;

    public KeycloakClient(
        HttpClient httpClient,
        ILogger<KeycloakClient> logger,
        ISystemTextJsonSerializer systemTextJsonSerializer,
        IOptions<IdentityOptions> identityOptionsAccessor,
        IOptions<KeycloakClientOptions> keycloakClientOptionsAccessor)
    {
        _httpClient = httpClient;
        _logger = logger;
        _systemTextJsonSerializer = systemTextJsonSerializer;
        _identityOptions = identityOptionsAccessor.Value;
        _keycloakClientOptions = keycloakClientOptionsAccessor.Value;
    }

    /// <summary>
    /// Runs inside the public methods' SafeRequest, so an exception here already reaches them as a
    /// failed result.
    /// </summary>
    private async Task<Result<RealmResponse>> GetRealmInfo(HttpClient httpClient, CancellationToken cancellationToken)
    {
        return await SafeRequest(async () =>
        {
            // Standard relative URI rules apply: a base path ending in /realms/demo/ plus endpoint
            // x gives /realms/demo/x, but without the trailing slash the last segment is replaced,
            // giving /realms/x.
            var realmUrl = new Uri(_identityOptions.Url, _keycloakClientOptions.RealmEndpoint);

            var realmResponse = await httpClient.GetAsync(realmUrl, cancellationToken);

            // A non-success status becomes a failure whose message is the raw response body, which
            // is also logged.
            if (!realmResponse.IsSuccessStatusCode)
            {
                var error = await realmResponse.Content.ReadAsStringAsync(cancellationToken);

                _logger.LogError("Perform realms services discovery error: {Error}", error);

                return Result.Fail(error);
            }

            return Result.Ok(await ReadHttpResponse(realmResponse, IdentityJsonSerializerContext.Default.RealmResponse, cancellationToken));
        });
    }

    /// <summary>
    /// Deserializes the body from its content stream with the given type metadata through the
    /// injected serializer; JSON null gives a null result.
    /// </summary>
    private async Task<T?> ReadHttpResponse<T>(HttpResponseMessage response, JsonTypeInfo<T> jsonTypeInfo, CancellationToken cancellationToken)
    {
        var stream = await response.Content.ReadAsStreamAsync(cancellationToken);

        return await _systemTextJsonSerializer.DeserializeAsync(stream, jsonTypeInfo, cancellationToken);
    }

    /// <summary>
    /// Returns only the requested names that exist on the account; absent names are skipped rather
    /// than failed. Each value is the first element of the stored array, so "team": ["red", "blue"]
    /// yields "red". A duplicate requested name makes Add throw and an empty array makes First
    /// throw, and SafeRequest reports either as the unhandled error.
    /// </summary>
    public async Task<Result<IDictionary<string, string>>> ReadAttributes(IEnumerable<string> attributeNames, CancellationToken cancellationToken)
    {
        return await SafeRequest(async () =>
        {
            var realmResponseResult = await GetRealmInfo(_httpClient, cancellationToken);

            if (realmResponseResult.IsFailed)
            {
                return realmResponseResult.ToResult<IDictionary<string, string>>();
            }

            var userInfoResult = await ReadUserInfo(_httpClient, realmResponseResult.Value.AccountService, cancellationToken);

            if (userInfoResult.IsFailed)
            {
                return userInfoResult.ToResult<IDictionary<string, string>>();
            }

            var attributes = new Dictionary<string, string>(StringComparer.Ordinal);

            foreach (var attributeName in attributeNames)
            {
                // When the account JSON has no attributes object, every requested name counts as
                // absent.
                if (userInfoResult.Value.Attributes != null &&
                    userInfoResult.Value.Attributes.AdditionalProperties.TryGetValue(attributeName, out var value))
                {
                    // Any present attribute that is not an array fails the whole read, dropping
                    // the values collected so far.
                    if (value.ValueKind != JsonValueKind.Array)
                    {
                        return Result.Fail("Keycloak attribute should be an array.");
                    }

                    var first = value.EnumerateArray().First();

                    // A JSON null element gives a null value; any other non-string kind throws and
                    // becomes a failure.
                    var attributeValue = first.GetString();

                    attributes.Add(attributeName, attributeValue);
                }
            }

            return Result.Ok<IDictionary<string, string>>(attributes);
        });
    }

    /// <summary>
    /// Read-modify-write: fetches the full account, sets each given attribute to a one-element
    /// string array, such as {"team": "red"} stored as "team": ["red"], and posts the whole
    /// representation back. Attributes not passed in are sent back unchanged.
    /// </summary>
    public async Task<ResultBase> WriteAttributes(IDictionary<string, string> attributes, CancellationToken cancellationToken)
    {
        return await SafeRequest(async () =>
        {
            var realmResponseResult = await GetRealmInfo(_httpClient, cancellationToken);

            if (realmResponseResult.IsFailed)
            {
                return realmResponseResult;
            }

            var userInfoResult = await ReadUserInfo(_httpClient, realmResponseResult.Value.AccountService, cancellationToken);

            if (userInfoResult.IsFailed)
            {
                return userInfoResult;
            }

            var accountRepresentation = userInfoResult.Value;

            // Ensure Attributes is initialized.
            accountRepresentation.Attributes ??= new UserProfileAttributesRepresentation(Array.Empty<string>());

            foreach (var attribute in attributes)
            {
                // The indexer replaces an existing key rather than throwing, so existing
                // attributes are overwritten.
                accountRepresentation.Attributes.AdditionalProperties[attribute.Key] =
                    JsonSerializer.SerializeToElement([attribute.Value], IdentityJsonSerializerContext.Default.StringArray);
            }

            // userInfoResult.Value is the same object changed above through accountRepresentation.
            return await WriteUserInfo(_httpClient, realmResponseResult.Value.AccountService, userInfoResult.Value, cancellationToken);
        });
    }

    /// <summary>
    /// The endpoint from realm info is used as given, either absolute or relative to the client's
    /// base address.
    /// </summary>
    private async Task<Result<AccountRepresentation>> ReadUserInfo(HttpClient httpClient, string? accountServiceEndpoint, CancellationToken cancellationToken)
    {
        return await SafeRequest(async () =>
        {
            var userResponse = await httpClient.GetAsync(accountServiceEndpoint, cancellationToken);

            if (!userResponse.IsSuccessStatusCode)
            {
                var error = await userResponse.Content.ReadAsStringAsync(cancellationToken);

                _logger.LogError("Read user info error: {Error}", error);

                return Result.Fail(error);
            }

            return Result.Ok(await ReadHttpResponse(userResponse, IdentityJsonSerializerContext.Default.AccountRepresentation, cancellationToken));
        });
    }

    private async Task<ResultBase> WriteUserInfo(HttpClient httpClient, string? accountServiceEndpoint, AccountRepresentation accountRepresentation, CancellationToken cancellationToken)
    {
        return await SafeRequest(async () =>
        {
            // The full representation is serialized as a UTF-8 JSON body, extension-data members
            // included.
            var content = new StringContent(_systemTextJsonSerializer.Serialize(accountRepresentation, IdentityJsonSerializerContext.Default.AccountRepresentation),
                Encoding.UTF8,
                "application/json");

            // The update is a POST to the same account-service URL that was read.
            var userResponse = await httpClient.PostAsync(accountServiceEndpoint, content, cancellationToken);

            if (!userResponse.IsSuccessStatusCode)
            {
                var error = await userResponse.Content.ReadAsStringAsync(cancellationToken);

                _logger.LogError("Write user info error: {Error}", error);

                return Result.Fail(error);
            }

            return Result.Ok();
        });
    }

    /// <summary>
    /// The flag makes repeated disposal a no-op; the HttpClient is released only on the explicit
    /// Dispose path.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                _httpClient.Dispose();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
