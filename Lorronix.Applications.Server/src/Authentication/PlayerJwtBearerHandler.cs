/*
 * Authenticates requests to the /query path by validating the bearer token directly with a
 * JsonWebTokenHandler and building the principal from the token's own claims. Every other request,
 * and any /query request whose Authorization header does not parse, falls through to the standard
 * JwtBearerHandler logic. Issuers and signing keys from the configuration manager are merged into
 * a per-request copy of the validation parameters.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using System.Net.Http.Headers;
using System.Text.Encodings.Web;

namespace Lorronix.Applications.Server.Authentication;

public abstract class PlayerJwtBearerHandler : JwtBearerHandler
{
    private static readonly JsonWebTokenHandler s_jsonWebTokenHandler = new();

    protected PlayerJwtBearerHandler(IOptionsMonitor<JwtBearerOptions> options, ILoggerFactory logger, UrlEncoder encoder) : base(options, logger, encoder)
    {
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        if (OriginalPath.StartsWithSegments("/query", StringComparison.OrdinalIgnoreCase) && AuthenticationHeaderValue.TryParse(Request.Headers.Authorization, out var headerValue))
        {
            // Cloned so the issuer and key additions below apply to this request only and never
            // build up on the shared options.
            var validationParameters = Options.TokenValidationParameters.Clone();

            if (Options.ConfigurationManager is not null)
            {
                var configuration = await Options.ConfigurationManager.GetConfigurationAsync(Context.RequestAborted);
                var issuers = new[] { configuration.Issuer };
                // Appends to any configured values rather than replacing them: with ValidIssuers
                // "a" and a metadata issuer "b" the result is "a","b"; with none configured it is
                // just "b".
                validationParameters.ValidIssuers = validationParameters.ValidIssuers?.Concat(issuers) ?? issuers;
                validationParameters.IssuerSigningKeys = validationParameters.IssuerSigningKeys?.Concat(configuration.SigningKeys) ?? configuration.SigningKeys;
            }

            var validationResult = await s_jsonWebTokenHandler.ValidateTokenAsync(headerValue.Parameter, validationParameters);

            if (!validationResult.IsValid || validationResult.SecurityToken is not JsonWebToken jsonWebToken)
            {
                // Keeps the validator's exception when there is one, so the failure reason reaches
                // the authentication result.
                return validationResult.Exception is not null
                    ? AuthenticateResult.Fail(validationResult.Exception)
                    : AuthenticateResult.Fail("Invalid token");
            }

            return AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity(jsonWebToken.Claims, Scheme.Name)), Scheme.Name));
        }

        return await base.HandleAuthenticateAsync();
    }
}
