/*
 * Keeps a session's tokens fresh. Initialize stores the refresh token and lifetime and starts a
 * background loop that waits half the lifetime, refreshes through IAuthClient, and repeats while
 * refreshes succeed. Each success writes the new tokens into the shared IdentityContext and
 * updates this instance's state before raising OnAccessTokenRefreshed. A reply with an error
 * raises OnAccessTokenRefreshFailed and ends the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Identity.Events;
using Lorronix.Library.Identity.Keycloak.DataModel;

namespace Lorronix.Library.Identity.Keycloak;

/// <summary>
/// Handles the logic to refresh the access token
/// </summary>
internal sealed class RefreshAccessTokenService : IRefreshAccessTokenService
{
    /// <summary>
    /// Updated by Initialize, by RefreshAccessToken and by every successful refresh; the loop reads
    /// whatever values are current when it runs.
    /// </summary>
    private string? _refreshToken;
    private int _expiresIn;

    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger<RefreshAccessTokenService> _logger;
    private readonly IdentityContext _identityContext;

    /// <inheritdoc />
    public event EventHandler<AccessTokenRefreshedEventArgs> OnAccessTokenRefreshed = delegate { };

    /// <inheritdoc />
    public event EventHandler OnAccessTokenRefreshFailed = delegate { };

    public RefreshAccessTokenService(IServiceProvider serviceProvider, ILogger<RefreshAccessTokenService> logger, IOptions<IdentityContext> identityContextAccessor)
    {
        this._serviceProvider = serviceProvider;
        this._logger = logger;
        this._identityContext = identityContextAccessor.Value;
    }

    /// <inheritdoc />
    public void Initialize(string refreshToken, int expiresIn, CancellationToken cancellationToken)
    {
        this._refreshToken = refreshToken;
        this._expiresIn = expiresIn;

        // The loop task is not awaited; the wrapper logs faults other than cancellation.
        _ = this.ExecuteAndIgnoreCancelExceptions(this.InternalWaitAndRefreshAccessToken(cancellationToken));
    }

    /// <inheritdoc />
    public async Task<LoginResponse> RefreshAccessToken(string? refreshToken, CancellationToken cancellationToken)
    {
        // Replacing the stored token also changes which token the running loop uses next.
        this._refreshToken = refreshToken;
        return await this.InternalRefreshAccessToken(cancellationToken);
    }

    private async Task InternalWaitAndRefreshAccessToken(CancellationToken cancellationToken)
    {
        // Integer division only affects the logged value: ExpiresIn 301 logs 150 but waits 150.5
        // seconds.
        int seconds = this._expiresIn / 2;

        this._logger.LogInformation("Waiting {Seconds} seconds to refresh the token...", seconds);

        await Task.Delay(TimeSpan.FromSeconds((double)this._expiresIn / 2), cancellationToken);

        var result = await this.InternalRefreshAccessToken(cancellationToken);

        // The loop continues only after a successful refresh, using the new lifetime; an exception
        // such as the invalid_grant one also ends it.
        if (string.IsNullOrEmpty(result.Error))
        {
            await this.InternalWaitAndRefreshAccessToken(cancellationToken);
        }
    }

    private async Task<LoginResponse> InternalRefreshAccessToken(CancellationToken cancellationToken)
    {
        var authClient = this._serviceProvider.GetRequiredService<IAuthClient>();

        LoginResponse result = await authClient.RefreshAccessToken(this._refreshToken, cancellationToken);

        // The context and local state are updated before the event so that handlers see the new
        // tokens.
        if (String.IsNullOrEmpty(result.Error))
        {
            this._identityContext.AccessToken = result.AccessToken;
            this._identityContext.RefreshToken = result.RefreshToken;

            this._refreshToken = result.RefreshToken;
            this._expiresIn = result.ExpiresIn;

            this.OnAccessTokenRefreshed.Invoke(this, new AccessTokenRefreshedEventArgs(result.AccessToken, result.RefreshToken));
            this._logger.LogInformation("Token refreshed");
        }
        else
        {
            this.OnAccessTokenRefreshFailed.Invoke(this, EventArgs.Empty);
        }

        return result;
    }

    private async Task ExecuteAndIgnoreCancelExceptions(Task task)
    {
        try
        {
            await task;
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            this._logger.LogError(exception, "Unhandled exception");
        }
    }
}
