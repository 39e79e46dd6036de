/*
 * Keeps the current user's ClaimsPrincipal and rebuilds it from an access token. A token that
 * validates becomes the principal, with its realm roles added as standard role claims; a missing
 * or invalid token resets it to an empty principal.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Lorronix.Library.Identity.Identity;

internal sealed class ClaimsPrincipalProvider : IClaimsPrincipalProvider, IClaimsPrincipalUpdater
{
    private readonly IAccessTokenValidator _accessTokenValidator;
    
    /// <summary>
    /// Never null: it starts empty, and each update assigns either a validated principal or a new
    /// empty one.
    /// </summary>
    public ClaimsPrincipal ClaimsPrincipal { get; private set; } = new();

    public ClaimsPrincipalProvider(IAccessTokenValidator accessTokenValidator)
    {
        _accessTokenValidator = accessTokenValidator;
    }

    public async Task Update(string? accessToken)
    {
        ClaimsPrincipal? claimsPrincipal = null;
    
        if (!string.IsNullOrEmpty(accessToken))
        {
            claimsPrincipal = await _accessTokenValidator.ValidateTokenAsync(accessToken);
        }
    
        Update(claimsPrincipal);
    }

    private void Update(ClaimsPrincipal? claimsPrincipal)
    {
        if (claimsPrincipal is not null)
        {
            ClaimsPrincipal = claimsPrincipal;

            IEnumerable<string>? realmRoles =
                ClaimsPrincipal.GetRoles();

            if (realmRoles is not null)
            {
                // The extra identity uses the standard role claim type, so IsInRole and role-based
                // checks see the realm roles.
                ClaimsPrincipal.AddIdentity(new ClaimsIdentity(realmRoles.Select(r => new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", r)).ToArray()));
            }
        }
        else
        {
            ClaimsPrincipal = new ClaimsPrincipal();
        }
    }
}
