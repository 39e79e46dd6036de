/*
 * Converts a Duende token endpoint response into the library's own token response, wrapped in a
 * result that fails when the endpoint reported an error.
 */
using FluentResults;

namespace Duende.IdentityModel.Client;

internal static class TokenResponseExtensions
{
    public static Result<Lorronix.Library.Identity.TokenResponse> ToTokenResponse(this Duende.IdentityModel.Client.TokenResponse tokenResponse)
    {
        if (tokenResponse.IsError)
        {
            // The failed result carries two errors: the provider's error code first, then its
            // description.
            return Result
                .Fail(tokenResponse.Error)
                .WithError(tokenResponse.ErrorDescription);
        }

        return Result.Ok(new Lorronix.Library.Identity.TokenResponse(
            accessToken: tokenResponse.AccessToken,
            identityToken: tokenResponse.IdentityToken,
            refreshToken: tokenResponse.RefreshToken,
            expiresIn: tokenResponse.ExpiresIn));
    }
}
