using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

namespace Lorronix.Networking.Server.Auth
{
    /// <summary>
    /// Represents the handler to authenticate a no identity authenticate.
    /// </summary>
    public class NoIdentityAuthenticationHandler : AuthenticationHandler<NoIdentityAuthenticationOptions>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoIdentityAuthenticationHandler"/> class.
        /// </summary>
        /// <param name="options">The current <see cref="IOptionsMonitor{TOptions}"/> for monitoring value changes of NoAuthenticationOptions.</param>
        /// <param name="logger">The <see cref="ILoggerFactory"/>.</param>
        /// <param name="encoder">The <see cref="UrlEncoder"/>.</param>
        public NoIdentityAuthenticationHandler(
            IOptionsMonitor<NoIdentityAuthenticationOptions> options,
            ILoggerFactory logger,
            UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        /// <inheritdoc/>
        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            // Every request succeeds with an identity that has no claims. Passing the scheme name
            // as the authentication type makes IsAuthenticated true, so endpoints that only
            // require an authenticated user accept it.
            var identity = new ClaimsIdentity([], Scheme.Name);
            var principal = new ClaimsPrincipal(identity);
            var authenticationTicket = new AuthenticationTicket(principal, Scheme.Name);

            // The request is never inspected and nothing is awaited, so the result is returned
            // already completed and failure is never reported.
            return Task.FromResult(AuthenticateResult.Success(authenticationTicket));
        }
    }
}
