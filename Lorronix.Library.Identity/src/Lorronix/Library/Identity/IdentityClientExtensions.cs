using FluentResults;
using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Library.Identity;

/// <summary>
/// Extension methods for <see cref="IIdentityClient" />.
/// </summary>
public static class IdentityClientExtensions

{
    /// <inheritdoc cref="IIdentityClient.RefreshAccessToken(string, CancellationToken)" />
    public static async Task<Result<TokenResponse>> RefreshAccessToken(this IIdentityClient identityClient,
        string refreshToken, CancellationToken cancellationToken) =>
        await identityClient.RefreshAccessToken(refreshToken, null, cancellationToken);

    /// <inheritdoc cref="IIdentityClient.RevokeToken(string, CancellationToken)" />
    public static async Task<ResultBase> RevokeToken(this IIdentityClient identityClient, string token,
        CancellationToken cancellationToken) =>
        await identityClient.RevokeToken(token, null, cancellationToken);
}
