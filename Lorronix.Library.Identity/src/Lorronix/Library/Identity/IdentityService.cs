/*
 * Drives the user's sign-in lifecycle: login by browser or by username and password, logout
 * through the browser, and local checks on a token. A login callback resolves the right client
 * from the service provider. On success the tokens are written into IdentityContext, a linked
 * cancellation source starts the background refresh job, and LoggedStateChanged fires. Logout
 * clears the context, cancels that source and fires the event again. The _cts field is the only
 * link between a login and the refresh job it started, so it is cancelled and cleared on logout,
 * on unexpected errors and on Dispose.
 */
using System.Security.Claims;
using Duende.IdentityModel.OidcClient.Browser;
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Lorronix.Library.Identity.Events;
using Lorronix.Library.Identity.Identity;

namespace Lorronix.Library.Identity;

internal sealed class IdentityService : IIdentityService, IDisposable
{
    /// <summary>
    /// Starts with an empty handler, so it can be raised without a null check even when nobody has
    /// subscribed.
    /// </summary>
    public event EventHandler<LoggedStateChangedEventArgs> LoggedStateChanged = (_, _) => { };
    /// <summary>
    /// Linked to the login's cancellation token; cancelling it stops the refresh job started by the
    /// last successful login.
    /// </summary>
    private CancellationTokenSource _cts;
    private readonly IClaimsPrincipalProvider _claimsPrincipalProvider;
    private readonly IServiceProvider _serviceProvider;
    private readonly IRefreshAccessTokenService _refreshAccessTokenService;
    private readonly ILogger<IdentityService> _logger;
    private readonly IdentityContext _identityContext;
    private readonly IdentityClientOptions _identityClientOptions;

    /// <summary>
    /// Read live from the claims principal provider; a principal with no Identity counts as logged
    /// out.
    /// </summary>
    public bool IsLoggedIn => _claimsPrincipalProvider.ClaimsPrincipal.Identity?.IsAuthenticated ?? false;

    public IdentityService(
        IClaimsPrincipalProvider claimsPrincipalProvider,
        IServiceProvider serviceProvider,
        IRefreshAccessTokenService refreshAccessTokenService,
        ILogger<IdentityService> logger,
        IOptions<IdentityContext> identityContextAccessor,
        IOptions<IdentityClientOptions> identityClientOptionsAccessor)
    {
        _claimsPrincipalProvider = claimsPrincipalProvider;
        _serviceProvider = serviceProvider;
        _refreshAccessTokenService = refreshAccessTokenService;
        _logger = logger;
        _identityContext = identityContextAccessor.Value;
        _identityClientOptions = identityClientOptionsAccessor.Value;
    }

    public async Task<LoginResultCode> Login(IBrowser browser, CancellationToken cancellationToken)
    {
        // The browser client is resolved inside the callback, at call time, rather than injected.
        return await InternalLogin(
            async (serviceProvider, c) => await serviceProvider.GetRequiredService<IIdentityBrowserClient>().Login(browser, c),
            cancellationToken);
    }

    public async Task<LoginResultCode> Login(string username, string password, CancellationToken cancellationToken)
    {
        return await InternalLogin(
            async (serviceProvider, c) => await serviceProvider.GetRequiredService<IIdentityClient>().Login(username, password, c),
            cancellationToken);
    }

    /// <summary>
    /// Shared by both Login overloads: it runs the callback, maps known failures to result codes,
    /// and on success stores the tokens and starts the refresh job.
    /// </summary>
    private async Task<LoginResultCode> InternalLogin(Func<IServiceProvider, CancellationToken, Task<Result<TokenResponse>>> loginCallback, CancellationToken cancellationToken)
    {
        try
        {
            Result<TokenResponse> loginResult = await loginCallback(_serviceProvider, cancellationToken);

            if (loginResult.IsFailed)
            {
                // Recognizes failures by the text of the first two errors, matched ordinally. For
                // example, the errors "invalid_grant" then "Account is not fully set up" give
                // NotFullySetup. Any other failed result falls through to ConnectionError.
                if (loginResult.Errors[0].Message.Equals(InvalidGrantError, StringComparison.Ordinal)
                    && loginResult.Errors[1].Message.Equals(NotFullySetupErrorDescription, StringComparison.Ordinal))
                {
                    return LoginResultCode.NotFullySetup;
                }

                if (loginResult.Errors[0].Message.Equals(InvalidCredentialsError, StringComparison.Ordinal)
                    && loginResult.Errors[1].Message.Equals(InvalidCredentialsErrorDescription, StringComparison.Ordinal))
                {
                    return LoginResultCode.InvalidCredentials;
                }

                return LoginResultCode.ConnectionError;
            }

            // The tokens are stored before the refresh job starts and before the event fires, so
            // subscribers already see the new state.
            await _identityContext.Update(loginResult.Value.AccessToken, loginResult.Value.IdentityToken, loginResult.Value.RefreshToken);

            // Linked to the caller's token, so cancelling the caller's token also stops the
            // refresh job; logout cancels it separately.
            _cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // ExpiresIn decides when the first refresh happens.
            _refreshAccessTokenService.Initialize(loginResult.Value.RefreshToken, loginResult.Value.ExpiresIn, _cts.Token);

            TriggerLoggedStateChanged();

            return LoginResultCode.Ok;
        }
        catch (HttpRequestException e)
        {
            _logger.LogError(e, "Connection error");
            return LoginResultCode.ConnectionError;
        }
        catch (Exception e)
        {
            // An unexpected exception may come after the refresh job was started, so the source is
            // cancelled and dropped to keep no job running for a failed login.
            if (_cts is not null)
            {
                await _cts.CancelAsync();
            }

            _cts?.Dispose();
            _cts = null;

            _logger.LogError(e, "Unhandled error");
            return LoginResultCode.OtherError;
        }
    }

    /// <summary>
    /// Browser logout sends the stored identity token.
    /// </summary>
    public async Task<LogoutResultCode> Logout(IBrowser browser, CancellationToken cancellationToken)
    {
        return await InternalLogout(
            async (serviceProvider, c) => await serviceProvider.GetRequiredService<IIdentityBrowserClient>().Logout(browser, _identityContext.IdentityToken, c),
            cancellationToken);
    }

    private async Task<LogoutResultCode> InternalLogout(Func<IServiceProvider, CancellationToken, Task<ResultBase>> logoutCallback, CancellationToken cancellationToken)
    {
        try
        {
            ResultBase logoutResult = await logoutCallback(_serviceProvider, cancellationToken);

            // A failed logout result leaves the tokens and the refresh job untouched.
            if (logoutResult.IsFailed)
            {
                return LogoutResultCode.OtherError;
            }

            // The null values also reach the claims principal updater, if one is attached.
            await _identityContext.Update(null, null, null);

            // The refresh job is stopped only after the tokens are cleared.
            if (_cts is not null)
            {
                await _cts.CancelAsync();
            }

            _cts?.Dispose();
            _cts = null;

            // Fired last, so subscribers read the principal as it stands after the context update.
            TriggerLoggedStateChanged();

            return LogoutResultCode.Ok;
        }
        catch (HttpRequestException e)
        {
            _logger.LogError(e, "Connection error");
            return LogoutResultCode.ConnectionError;
        }
        catch (Exception e)
        {
            if (_cts is not null)
            {
                await _cts.CancelAsync();
            }

            _cts?.Dispose();
            _cts = null;

            _logger.LogError(e, "Unhandled error");
            return LogoutResultCode.OtherError;
        }
    }

    /// <summary>
    /// One handler reused by every ValidateToken call.
    /// </summary>
    private readonly JsonWebTokenHandler _jsonWebTokenHandler = new();

    /// <summary>
    /// Checks a token locally, without calling the server. The token must pass the handler's
    /// validation, carry every configured scope if it is a JsonWebToken, and not be past ValidTo.
    /// Every failure is logged and yields false rather than throwing.
    /// </summary>
    public async Task<bool> ValidateToken(string token, CancellationToken cancellationToken)
    {
        bool result = true;

        try
        {
            TokenValidationResult tokenValidationResult = await _jsonWebTokenHandler.ValidateTokenAsync(token, IdentityContext.s_tokenValidationParameters);

            if (!tokenValidationResult.IsValid)
            {
                // Rethrown so the catch blocks below handle an invalid result the same way as a
                // thrown exception; an expiry reported this way lands in the
                // SecurityTokenExpiredException branch.
                throw tokenValidationResult.Exception;
            }

            if (tokenValidationResult.SecurityToken is JsonWebToken jsonWebToken)
            {
                bool hasConfiguredScopesIncluded = HasConfiguredScopesIncluded(jsonWebToken);

                if (!hasConfiguredScopesIncluded)
                {
                    // Looked up again only to log the token's scopes next to the configured ones.
                    Claim scopes = jsonWebToken.Claims.First(c => c.Type.Equals("scope", StringComparison.Ordinal));

                    _logger.LogWarning("The token does not have the correct scopes: [Scopes configured: {ConfiguredScopes}] [Token Scopes: {TokenScopes}]",
                        _identityClientOptions.Scope,
                        scopes.Value);
                }

                result &= hasConfiguredScopesIncluded;
            }


            // An extra expiry check against the current UTC time, applied to any token type.
            result &= tokenValidationResult.SecurityToken.ValidTo >= DateTime.UtcNow;
        }
        catch (SecurityTokenExpiredException e)
        {
            _logger.LogWarning(e, "Token expired");
            result = false;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Error validating token");
            result = false;
        }

        if (result)
        {
            _logger.LogDebug("Token successfully validated");
        }

        return result;
    }

    /// <summary>
    /// Public so other parts of the library can announce a state change; the flag it sends is read
    /// from the principal at the time of the call.
    /// </summary>
    public void TriggerLoggedStateChanged()
    {
        LoggedStateChanged(this, new LoggedStateChangedEventArgs(_claimsPrincipalProvider.ClaimsPrincipal.Identity?.IsAuthenticated ?? false));
    }

    /// <summary>
    /// Returns true when every configured scope appears among the token's space-separated scopes;
    /// extra token scopes are allowed. For example, configured "openid api" against token "api
    /// openid offline_access" gives true. Configured "openid api admin" against "openid api" leaves
    /// "admin" over and gives false. A token with no scope claim makes First throw, and
    /// ValidateToken's catch turns that into false.
    /// </summary>
    private bool HasConfiguredScopesIncluded(JsonWebToken jsonWebToken)
    {
        string[] configuredScopes = _identityClientOptions.Scope.Split(' ').Order(StringComparer.Ordinal).ToArray();
        string[] tokenScopes = jsonWebToken.Claims.First(c => c.Type.Equals("scope", StringComparison.Ordinal))
            .Value.Split(' ').Order(StringComparer.Ordinal).ToArray();

        return !configuredScopes.Except(tokenScopes, StringComparer.Ordinal).Any();
    }

    /// <summary>
    /// Cancels the refresh job before disposing the source.
    /// </summary>
    public void Dispose()
    {
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
    }

    /// <summary>
    /// These two pairs are compared with the first two login error messages in InternalLogin.
    /// </summary>
    internal const string InvalidGrantError = "invalid_grant";
    internal const string NotFullySetupErrorDescription = "Account is not fully set up";


    internal const string InvalidCredentialsError = "Unauthorized";
    internal const string InvalidCredentialsErrorDescription = "Invalid user credentials";
}
