using Microsoft.AspNetCore.Authentication;

namespace Lorronix.Networking.Server.Auth
{
    /// <summary>
    /// Represents the optons to configure a <see cref="NoIdentityAuthenticationHandler"/>.
    /// </summary>
    public class NoIdentityAuthenticationOptions : AuthenticationSchemeOptions
    {
    }
}
