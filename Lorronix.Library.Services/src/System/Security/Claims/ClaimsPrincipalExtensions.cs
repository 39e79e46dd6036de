/*
 * Reads single claim values from a principal: each named getter passes a fixed claim type to
 * GetClaim, which returns the first matching claim's value or null.
 */
using System.Linq;
using System.Security.Claims;

namespace System.Security.Claims;

public static class ClaimsPrincipalExtensions
{
    public static string? GetMaxConcurrentConnections(this ClaimsPrincipal principal)
    {
        return principal.GetClaim("max_concurrent_connections");
    }

    public static string? GetNameIdentifier(this ClaimsPrincipal principal)
    {
        return principal.GetClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");
    }

    public static string? GetOrganizationId(this ClaimsPrincipal principal)
    {
        return principal.GetClaim("organization_id");
    }

    public static string? GetOrganizationName(this ClaimsPrincipal principal)
    {
        return principal.GetClaim("organization");
    }

    public static string? GetClaim(this ClaimsPrincipal claimsPrincipal, string name)
    {
        // The match is ordinal, so case matters. With duplicate claims of one type only the first
        // is returned, and no match gives null.
        return claimsPrincipal.Claims.FirstOrDefault(e => e.Type.Equals(name, StringComparison.Ordinal))?.Value;
    }
}
