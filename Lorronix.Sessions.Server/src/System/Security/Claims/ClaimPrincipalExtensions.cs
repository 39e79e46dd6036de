/*
 * Reads the session id from the principal's SessionId claim.
 */
namespace System.Security.Claims;

public static class ClaimPrincipalExtensions
{
   public static string GetSessionId(
      this ClaimsPrincipal principal
   )
      => principal.GetClaim("SessionId");
}
