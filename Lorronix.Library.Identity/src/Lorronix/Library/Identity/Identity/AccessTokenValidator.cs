/*
 * Checks a JWT access token against the validation parameters kept in IdentityContext and wraps
 * the validated identity in a new ClaimsPrincipal; an invalid token yields null.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Lorronix.Library.Identity.Identity;

internal sealed class AccessTokenValidator : IAccessTokenValidator
{
    /// <summary>
    /// MapInboundClaims turns short JWT claim names into the long .NET claim type URIs.
    /// </summary>
    private readonly JsonWebTokenHandler _jsonWebTokenHandler =
        new() { MapInboundClaims = true };

    public async Task<ClaimsPrincipal?> ValidateTokenAsync(string accessToken)
    {
        ClaimsPrincipal? claimsPrincipal = null;

        TokenValidationResult tokenValidationResult =
            await _jsonWebTokenHandler.ValidateTokenAsync(accessToken, IdentityContext.s_tokenValidationParameters);
    
        if (tokenValidationResult.IsValid)
        {
            claimsPrincipal = new ClaimsPrincipal(tokenValidationResult.ClaimsIdentity);
        }
    
        return claimsPrincipal;
    }
}
