/*
 * Validates an access token, giving its claims principal or null.
 */
using System.Security.Claims;
using System.Threading.Tasks;

namespace Lorronix.Library.Identity.Identity;

public interface IAccessTokenValidator
{
    Task<ClaimsPrincipal?> ValidateTokenAsync(string accessToken);
}
