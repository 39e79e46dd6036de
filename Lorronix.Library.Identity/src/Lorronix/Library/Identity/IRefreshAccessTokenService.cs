/*
 * Contract for access token refresh: Initialize takes a refresh token and an expiry value, and
 * outcomes come both as returned results and as success or failure events.
 */
using FluentResults;
using Lorronix.Library.Identity.Events;

namespace Lorronix.Library.Identity;

using System;
using System.Threading;
using System.Threading.Tasks;

public interface IRefreshAccessTokenService
{
    event EventHandler<AccessTokenRefreshedEventArgs>? OnAccessTokenRefreshed;
    event EventHandler? OnAccessTokenRefreshFailed;
    void Initialize(string refreshToken, int expiresIn, CancellationToken cancellationToken);
    Task<Result<TokenResponse>> RefreshAccessToken(string refreshToken,
        CancellationToken cancellationToken);
}
