/*
 * Converts an IdentityModel token endpoint response into the library's own TokenResponse, carrying
 * either the error and its description or the access, identity and refresh tokens with their
 * lifetime.
 */
namespace IdentityModel.Client;

internal static class TokenResponseExtensions
{
    public static Lorronix.Library.Identity.TokenResponse ToTokenResponse(this TokenResponse tokenResponse)
    {
        if (tokenResponse.IsError)
        {
            return new Lorronix.Library.Identity.TokenResponse(tokenResponse.Error, tokenResponse.ErrorDescription);
        }

        return new Lorronix.Library.Identity.TokenResponse(
            tokenResponse.AccessToken,
            tokenResponse.IdentityToken,
            tokenResponse.RefreshToken,
            tokenResponse.ExpiresIn);
    }
}
