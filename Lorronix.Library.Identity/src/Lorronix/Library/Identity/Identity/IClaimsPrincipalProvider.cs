/*
 * Read-only access to the current user's claims principal.
 */
using System.Security.Claims;

namespace Lorronix.Library.Identity.Identity;

public interface IClaimsPrincipalProvider
{
    ClaimsPrincipal ClaimsPrincipal { get; }
}
