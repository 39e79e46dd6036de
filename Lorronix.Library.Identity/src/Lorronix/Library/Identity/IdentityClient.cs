/*
 * Wraps the identity server's endpoints for password login, token refresh, revocation and
 * introspection. Each call first reads the discovery document through the shared IDiscoveryCache
 * to find the endpoint it needs. It then sends a request built from the caller's arguments and the
 * configured ClientId over the injected HttpClient; the two token grants also send the configured
 * Scope. Failures from either step are logged. Token grants are handed back through
 * ToTokenResponse, while revocation and introspection build their FluentResults result here.
 */
using Duende.IdentityModel.Client;
using FluentResults;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Lorronix.Library.Identity;

/// <summary>
/// Registered behind IIdentityClient; IdentityService and RefreshAccessTokenService resolve it from
/// the service provider on each call rather than holding it.
/// </summary>
internal sealed class IdentityClient : IIdentityClient
{
    private readonly HttpClient _httpClient;
    private readonly IDiscoveryCache _discoveryCache;
    private readonly ILogger<IdentityClient> _logger;
    /// <summary>
    /// A snapshot of the options, taken in the constructor; its ClientId is sent with every
    /// request.
    /// </summary>
    private readonly IdentityClientOptions _identityClientOptions;

    public IdentityClient(
        HttpClient httpClient,
        IDiscoveryCache discoveryCache,
        ILogger<IdentityClient> logger,
        IOptions<IdentityClientOptions> identityClientOptionsAccessor)
    {
        _httpClient = httpClient;
        _discoveryCache = discoveryCache;
        _logger = logger;
        _identityClientOptions = identityClientOptionsAccessor.Value;
    }

    public async Task<Result<TokenResponse>> Login(string username, string password, CancellationToken cancellationToken)
    {
        // Served from the cache, so repeated calls need not fetch the discovery document again.
        DiscoveryDocumentResponse discoveryDocumentResponse = await _discoveryCache.GetAsync();

        if (discoveryDocumentResponse.IsError)
        {
            // Uses the shared template, so all four methods log discovery failures in the same
            // shape.
            _logger.LogError(DiscoveryDocumentErrorMessage, discoveryDocumentResponse.Error);
        }

        // Resource-owner password grant: the user's credentials go straight to the token endpoint.
        // The type is fully qualified because this namespace declares its own TokenResponse.
        Duende.IdentityModel.Client.TokenResponse tokenResponse = await _httpClient.RequestPasswordTokenAsync(new PasswordTokenRequest()
        {
            Address = discoveryDocumentResponse.TokenEndpoint,
            ClientId = _identityClientOptions.ClientId,
            UserName = username,
            Password = password,
            Scope = _identityClientOptions.Scope
        }, cancellationToken);

        // Logging only; the response is converted below whether or not it failed.
        if (tokenResponse.IsError)
        {
            _logger.LogError("Login error: [Error = {Error}] [ErrorDescription = {ErrorDescription}]", tokenResponse.Error, tokenResponse.ErrorDescription);
        }

        return tokenResponse.ToTokenResponse();
    }

    /// <summary>
    /// Exchanges a refresh token for a new token set. Unlike Login, it sends a client secret, and
    /// it repeats the configured Scope on the refresh request.
    /// </summary>
    public async Task<Result<TokenResponse>> RefreshAccessToken(string refreshToken, string clientSecret, CancellationToken cancellationToken)
    {
        DiscoveryDocumentResponse discoveryDocumentResponse = await _discoveryCache.GetAsync();

        if (discoveryDocumentResponse.IsError)
        {
            _logger.LogError(DiscoveryDocumentErrorMessage, discoveryDocumentResponse.Error);
        }

        // Refresh-token grant; the type is fully qualified for the same name clash as in Login.
        Duende.IdentityModel.Client.TokenResponse tokenResponse = await _httpClient.RequestRefreshTokenAsync(new RefreshTokenRequest()
        {
            Address = discoveryDocumentResponse.TokenEndpoint,
            ClientId = _identityClientOptions.ClientId,
            RefreshToken = refreshToken,
            Scope = _identityClientOptions.Scope,
            ClientSecret = clientSecret
        }, cancellationToken);

        if (tokenResponse.IsError)
        {
            _logger.LogError("Refresh access token error: [Error = {Error}] [ErrorDescription = {ErrorDescription}]", tokenResponse.Error, tokenResponse.ErrorDescription);
        }

        return tokenResponse.ToTokenResponse();
    }

    /// <summary>
    /// Revokes the given token at the discovery document's revocation endpoint. There is no
    /// payload, so it returns the non-generic ResultBase: either Fail carrying the server's Error
    /// text, or Ok.
    /// </summary>
    public async Task<ResultBase> RevokeToken(string token, string clientSecret, CancellationToken cancellationToken)
    {
        DiscoveryDocumentResponse discoveryDocumentResponse = await _discoveryCache.GetAsync();

        if (discoveryDocumentResponse.IsError)
        {
            _logger.LogError(DiscoveryDocumentErrorMessage, discoveryDocumentResponse.Error);
        }

        TokenRevocationResponse tokenRevocationResponse = await _httpClient.RevokeTokenAsync(new TokenRevocationRequest()
        {
            Address = discoveryDocumentResponse.RevocationEndpoint,
            ClientId = _identityClientOptions.ClientId,
            Token = token,
            ClientSecret = clientSecret,
        }, cancellationToken);

        if (tokenRevocationResponse.IsError)
        {
            // Logs Raw rather than ErrorDescription, then turns the Error string into the failure
            // message.
            _logger.LogError("Revoke token error: [Error = {Error}] [Raw = {Raw}]", tokenRevocationResponse.Error, tokenRevocationResponse.Raw);
            return Result.Fail(tokenRevocationResponse.Error);
        }

        return Result.Ok();
    }

    /// <summary>
    /// Asks the introspection endpoint whether a token is still active and reduces the answer to
    /// the library's own TokenIntrospectionResponse, which keeps only IsActive.
    /// </summary>
    public async Task<Result<TokenIntrospectionResponse>> TokenIntrospection(string token, string clientSecret, CancellationToken cancellationToken)
    {
        DiscoveryDocumentResponse discoveryDocumentResponse = await _discoveryCache.GetAsync();

        if (discoveryDocumentResponse.IsError)
        {
            _logger.LogError(DiscoveryDocumentErrorMessage, discoveryDocumentResponse.Error);
        }

        // Fully qualified to tell Duende's response apart from the local
        // TokenIntrospectionResponse that this method returns.
        Duende.IdentityModel.Client.TokenIntrospectionResponse tokenIntrospectionResponse = await _httpClient.IntrospectTokenAsync(new TokenIntrospectionRequest()
        {
            Address = discoveryDocumentResponse.IntrospectionEndpoint,
            ClientId = _identityClientOptions.ClientId,
            Token = token,
            ClientSecret = clientSecret
        }, cancellationToken);

        if (tokenIntrospectionResponse.IsError)
        {
            _logger.LogError("Token introspection error: [Error = {Error}] [Raw = {Raw}]", tokenIntrospectionResponse.Error, tokenIntrospectionResponse.Raw);
            return Result.Fail<TokenIntrospectionResponse>(tokenIntrospectionResponse.Error);
        }

        // A response that reports the token as inactive is not an error here, so it comes back as
        // Ok with IsActive false.
        return Result.Ok(new TokenIntrospectionResponse(tokenIntrospectionResponse.IsActive));
    }

    /// <summary>
    /// Message template shared by the four discovery checks; {Error} is filled from
    /// DiscoveryDocumentResponse.Error.
    /// </summary>
    private const string DiscoveryDocumentErrorMessage = "Discovery document error: [Error = {Error}]";
}
