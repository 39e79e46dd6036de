using Lorronix.Applications.Server.Authentication;

using System.Security.Claims;
using System.Text.Encodings.Web;

using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Lorronix.Player.Server.Authentication;

/// <summary>
/// Provides authentication handler for player server.
/// </summary>
internal sealed class PlayerJwtBearerHandler : Lorronix.Applications.Server.Authentication.PlayerJwtBearerHandler
{
    /// <summary>
    /// Initializes a new instance of <see cref="PlayerJwtBearerHandler"/>.
    /// </summary>
    /// <param name="options">Specifies the options.</param>
    /// <param name="logger">Specifies the logger factory.</param>
    /// <param name="encoder">Specifies the URL encoder.</param>
    /// <exception cref="ArgumentException">The <paramref name="options"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException">The <paramref name="logger"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException">The <paramref name="encoder"/> is <see langword="null"/>.</exception>
    public PlayerJwtBearerHandler(IOptionsMonitor<JwtBearerOptions> options, ILoggerFactory logger, UrlEncoder encoder) :
        base(options, logger, encoder)
    {
    }

    /// <inheritdoc />
    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // StartsWithSegments matches "/server" and "/server/..." in any case, but not "/serverx".
        // OriginalPath is the path as first received.
        if (OriginalPath.StartsWithSegments("/server", StringComparison.OrdinalIgnoreCase))
        {
            // The identity has no claims, but it has an authentication type, so IsAuthenticated is
            // true. Checks that only need an authenticated user pass; claim or role checks do not.
            AuthenticationTicket ticket = new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity([], Scheme.Name)), Scheme.Name);
            return Task.FromResult(AuthenticateResult.Success(ticket));
        }

        // Every other path goes through the base handler's bearer token handling.
        return base.HandleAuthenticateAsync();
    }
}
