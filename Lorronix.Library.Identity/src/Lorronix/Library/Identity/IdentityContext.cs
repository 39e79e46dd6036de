/*
 * Holds the current access, identity and refresh tokens. When an updater is attached, it passes
 * each new access token on so the claims principal follows the token. Update sets all three tokens
 * in a fixed order, while the single-token setters change one piece at a time.
 */
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Lorronix.Library.Identity.Identity;

namespace Lorronix.Library.Identity;

public sealed class IdentityContext
{
    public string AccessToken { get; private set; }
    public string IdentityToken { get; private set; }
    public string RefreshToken { get; private set; }
    /// <summary>
    /// Internal and settable, so the library can attach it after construction; while it is null, an
    /// access-token update only stores the string.
    /// </summary>
    internal IClaimsPrincipalUpdater ClaimsPrincipalUpdater { get; set; }

    /// <summary>
    /// Shared with IdentityService.ValidateToken, which passes it to JsonWebTokenHandler.
    /// </summary>
    internal static readonly TokenValidationParameters s_tokenValidationParameters = new()
    {
        ValidateAudience = false,
        ValidateIssuer = false,
        SignatureValidator = static (token, _) => new JsonWebToken(token)
    };

    public async Task Update(string accessToken, string identityToken, string refreshToken)
    {
        // The access token goes first and is awaited, so the claims principal is updated before
        // the other two tokens change.
        await UpdateAccessToken(accessToken);

        IdentityToken = identityToken;

        UpdateRefreshToken(refreshToken);
    }

    public async Task UpdateAccessToken(string accessToken)
    {
        AccessToken = accessToken;

        if (ClaimsPrincipalUpdater != null)
        {
            await ClaimsPrincipalUpdater.Update(accessToken);
        }
    }

    public void UpdateRefreshToken(string refreshToken)
    {
        RefreshToken = refreshToken;
    }
}
