/*
 * Maps an OIDC logout result to LogoutResponse, keeping either the error pair or the raw response
 * text, not both.
 */
using Lorronix.Library.Identity.Identity;

namespace IdentityModel.OidcClient;

internal static class LogoutResultExtensions
{
    public static LogoutResponse ToLogoutResponse(this LogoutResult logoutResult)
    {
        if (logoutResult.IsError)
        {
            return new LogoutResponse(logoutResult.Error, logoutResult.ErrorDescription);
        }

        return new LogoutResponse(logoutResult.Response);
    }
}
