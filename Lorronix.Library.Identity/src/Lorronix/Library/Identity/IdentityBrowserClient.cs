/*
 * Runs interactive OpenID Connect sign-in and sign-out through a browser the caller supplies, and
 * turns Duende OidcClient outcomes into FluentResults values. Login and Logout each build options
 * through GetOptions and create a new OidcClient, so no protocol state is kept between calls. The
 * identity token that Login returns is the hint that Logout expects. Back-channel calls use the
 * named "IdentityHttpClient" that the service collection extensions register.
 */
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Browser;
using FluentResults;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Result = FluentResults.Result;

namespace Lorronix.Library.Identity;

/// <inheritdoc cref="IIdentityBrowserClient" />
internal sealed class IdentityBrowserClient : IIdentityBrowserClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILoggerFactory _loggerFactory;
    private readonly IdentityBrowserClientOptions _identityBrowserClientOptions;
    private readonly IdentityClientOptions _identityClientOptions;
    private readonly IdentityOptions _identityOptions;

    /// <summary>
    /// Initializes a new instance of the <see cref="IdentityBrowserClient" /> class.
    /// </summary>
    public IdentityBrowserClient(IHttpClientFactory httpClientFactory, ILoggerFactory loggerFactory,
            IOptions<IdentityBrowserClientOptions> identityBrowserClientOptionsAccessor,
            IOptions<IdentityClientOptions> identityClientOptionsAccessor,
            IOptions<IdentityOptions> identityOptionsAccessor)
    {
        _httpClientFactory = httpClientFactory;
        _loggerFactory = loggerFactory;
        // Option values are read once here, and because this class is registered as a singleton it
        // keeps them for its lifetime.
        _identityBrowserClientOptions = identityBrowserClientOptionsAccessor.Value;
        _identityClientOptions = identityClientOptionsAccessor.Value;
        _identityOptions = identityOptionsAccessor.Value;
    }

    /// <inheritdoc cref="IIdentityBrowserClient.Login(IBrowser, CancellationToken)" />
    public async Task<Result<TokenResponse>> Login(IBrowser browser, CancellationToken cancellationToken)
    {
        var options = GetOptions(browser);
        var client = new Duende.IdentityModel.OidcClient.OidcClient(options);
        var loginResult = await client.LoginAsync(cancellationToken: cancellationToken);

        // On failure the result carries two errors: the protocol error code and then its
        // description.
        if (loginResult.IsError)
            return Result.Fail(loginResult.Error).WithError(loginResult.ErrorDescription!);

        // The absolute expiry becomes seconds remaining: 3600.8 s ahead casts to 3600, and an
        // expiry already in the past gives a negative number.
        var expiresIn = (loginResult.AccessTokenExpiration.UtcDateTime - DateTime.UtcNow).TotalSeconds;

        var tokenResponse =
            new TokenResponse(loginResult.AccessToken, loginResult.IdentityToken, loginResult.RefreshToken,
                (int)expiresIn);

        return Result.Ok(tokenResponse);
    }

    /// <inheritdoc cref="IIdentityBrowserClient.Logout(IBrowser, string?, CancellationToken)" />
    public async Task<ResultBase> Logout(IBrowser browser, string identityToken, CancellationToken cancellationToken)
    {
        var options = GetOptions(browser);
        var client = new Duende.IdentityModel.OidcClient.OidcClient(options);

        // The identity token from an earlier Login is sent as the id_token_hint, so the server can
        // tell which session to end.
        var logoutRequest = new LogoutRequest { IdTokenHint = identityToken };

        var logoutResult = await client.LogoutAsync(logoutRequest, cancellationToken);

        if (logoutResult.IsError)
            return Result.Fail(logoutResult.Error).WithError(logoutResult.ErrorDescription!);

        return Result.Ok();
    }

    internal OidcClientOptions GetOptions(IBrowser browser)
    {
        return new OidcClientOptions
        {
            Authority = new Uri(_identityOptions.Url, _identityBrowserClientOptions.RealmEndpoint).OriginalString,
            ClientId = _identityClientOptions.ClientId,
            Scope = _identityClientOptions.Scope!,
            RedirectUri = _identityBrowserClientOptions.RedirectUrl!.OriginalString,
            PostLogoutRedirectUri = _identityBrowserClientOptions.LogoutRedirectUrl?.OriginalString!,
            HttpClientFactory = _ => _httpClientFactory.CreateClient("IdentityHttpClient"),
            LoggerFactory = _loggerFactory,
            Browser = browser,
            Policy = {
                Discovery = {
                    RequireHttps = _identityBrowserClientOptions.RequireHttps
                }
            }
        };
    }
}
