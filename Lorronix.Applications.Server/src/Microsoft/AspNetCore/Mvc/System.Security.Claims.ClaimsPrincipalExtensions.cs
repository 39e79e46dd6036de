/*
 * Reads the clientId and machineName claims from a principal by exact, case-sensitive type match.
 */
using System.Security.Claims;

namespace Microsoft.AspNetCore.Mvc;

public static class ClaimsPrincipalExtensions
{
    public static string? GetClientId(this ClaimsPrincipal claimsPrincipal)
        => claimsPrincipal.GetStringClaim("clientId");

    public static string? GetMachineName(this ClaimsPrincipal claimsPrincipal)
        => claimsPrincipal.GetStringClaim("machineName");

    /// <summary>
    /// Returns the value of the first matching claim, or null when none exists; any later claims of
    /// the same type are ignored.
    /// </summary>
    private static string? GetStringClaim(this ClaimsPrincipal claimsPrincipal, string claimName)
        => claimsPrincipal.Claims.FirstOrDefault(e => e.Type.Equals(claimName, StringComparison.Ordinal))?.Value;
}
