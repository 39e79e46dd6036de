/*
 * Maps an OIDC login result to the library's TokenResponse, turning the absolute access-token
 * expiry into a lifetime in seconds.
 */
namespace IdentityModel.OidcClient;

internal static class LoginResultExtensions
{
    public static Lorronix.Library.Identity.TokenResponse ToTokenResponse(this LoginResult loginResult)
    {
        if (loginResult.IsError)
        {
            return new Lorronix.Library.Identity.TokenResponse(loginResult.Error, loginResult.ErrorDescription);
        }

        // The lifetime is measured from now: an expiry at 10:05:00 read at 10:00:00.4 gives 299.6,
        // which the int cast truncates to 299.
        var deltaSeconds =
            (loginResult.AccessTokenExpiration.UtcDateTime - DateTime.UtcNow).TotalSeconds;

        return new Lorronix.Library.Identity.TokenResponse(
            loginResult.AccessToken,
            loginResult.IdentityToken,
            loginResult.RefreshToken,
            (int)deltaSeconds);
    }
}
