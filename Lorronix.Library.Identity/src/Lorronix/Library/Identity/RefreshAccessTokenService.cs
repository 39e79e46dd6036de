/*
 * Keeps the access token fresh in the background. Initialize stores the refresh token and its
 * lifetime, then starts a loop that waits half the lifetime, refreshes through IIdentityClient,
 * and repeats only while refreshes succeed. Each success writes the new tokens into
 * IdentityContext, replaces the stored refresh token and lifetime, and raises
 * OnAccessTokenRefreshed. A failure raises OnAccessTokenRefreshFailed and ends the loop.
 * RefreshAccessToken runs a single refresh on demand and shares the same stored fields with the
 * loop.
 */
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Identity.Events;

namespace Lorronix.Library.Identity;

internal sealed class RefreshAccessTokenService : IRefreshAccessTokenService
{
    public event EventHandler<AccessTokenRefreshedEventArgs> OnAccessTokenRefreshed = (_, _) => { };
    public event EventHandler OnAccessTokenRefreshFailed = (_, _) => { };
    /// <summary>
    /// Shared by the loop and the on-demand refresh; each successful refresh replaces it with the
    /// server's new token.
    /// </summary>
    private string _refreshToken;
    /// <summary>
    /// Lifetime in seconds from the last token response; it is halved to get the next wait.
    /// </summary>
    private int _expiresIn;
    private readonly ILogger<RefreshAccessTokenService> _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly TimeProvider _timeProvider;
    private readonly IdentityContext _identityContext;

    public RefreshAccessTokenService(ILogger<RefreshAccessTokenService> logger,
                                     IOptions<IdentityContext> identityContextAccessor,
                                     TimeProvider timeProvider,
                                     IServiceProvider serviceProvider)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
        _timeProvider = timeProvider;
        _identityContext = identityContextAccessor.Value;
    }

    public void Initialize(string refreshToken, int expiresIn, CancellationToken cancellationToken)
    {
        _refreshToken = refreshToken;
        _expiresIn = expiresIn;

        _logger.LogInformation("Refresh token job started");
        // Not awaited, so the loop runs on its own. The callback logs cancellation, which is how a
        // logout ends the loop, at information level, and any other exception as an error.
        InternalWaitAndRefreshAccessToken(cancellationToken).Forget(e =>
        {
            if (e is OperationCanceledException)
            {
                _logger.LogInformation("Refresh token job stopped");
            }
            else
            {
                _logger.LogError(e, "Unhandled exception");
            }

            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// Replaces the stored refresh token and refreshes once. A success also updates the lifetime,
    /// which a running loop uses for its next wait.
    /// </summary>
    public async Task<Result<TokenResponse>> RefreshAccessToken(string refreshToken, CancellationToken cancellationToken)
    {
        _refreshToken = refreshToken;

        return await InternalRefreshAccessToken(cancellationToken);
    }

    private async Task InternalWaitAndRefreshAccessToken(CancellationToken cancellationToken)
    {
        // For example, ExpiresIn 300 gives a 150-second wait, and ExpiresIn 0 refreshes at once.
        double delay = _expiresIn / 2.0;
        _logger.LogInformation("Waiting {Seconds} seconds to refresh the token...", delay);
        // Runs on the injected TimeProvider and throws on cancellation, which ends the loop.
        await Task.Delay(TimeSpan.FromSeconds(delay), _timeProvider, cancellationToken);

        // The loop continues only on success; one failed refresh stops it until the next
        // Initialize.
        if ((await InternalRefreshAccessToken(cancellationToken)).IsSuccess)
        {
            await InternalWaitAndRefreshAccessToken(cancellationToken);
        }
    }

    private async Task<Result<TokenResponse>> InternalRefreshAccessToken(CancellationToken cancellationToken)
    {
        var refreshAccessTokenResult = await _serviceProvider.GetRequiredService<IIdentityClient>().RefreshAccessToken(_refreshToken, cancellationToken);

        if (refreshAccessTokenResult.IsSuccess)
        {
            // The context is updated before the event fires, so handlers also find the new tokens
            // there.
            await _identityContext.Update(refreshAccessTokenResult.Value.AccessToken,
                refreshAccessTokenResult.Value.IdentityToken,
                refreshAccessTokenResult.Value.RefreshToken);

            _refreshToken = refreshAccessTokenResult.Value.RefreshToken;
            _expiresIn = refreshAccessTokenResult.Value.ExpiresIn;

            OnAccessTokenRefreshed(this, new AccessTokenRefreshedEventArgs(refreshAccessTokenResult.Value.AccessToken,
                refreshAccessTokenResult.Value.IdentityToken,
                refreshAccessTokenResult.Value.RefreshToken));

            _logger.LogInformation("Token refreshed");
        }
        else
        {
            _logger.LogError("Token refresh failed");

            OnAccessTokenRefreshFailed(this, EventArgs.Empty);
        }

        return refreshAccessTokenResult;
    }
}
