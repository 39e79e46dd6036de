/*
 * Issues a token for an anonymous login. Auth turns the posted user, organization and session ids
 * into claims, passes them to the token provider and returns the generated string as the response
 * body.
 */
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.JsonWebTokens;
using Lorronix.Sessions.Server.Auth;
using Lorronix.Sessions.Server.Model;

namespace Lorronix.Sessions.Server.Controllers;

[Route("api/[controller]")]
[ApiController]
public class TokenController : ControllerBase
{
    private readonly ITokenProviderService _tokenProvider;

    public TokenController(ITokenProviderService tokenProvider)
    {
        _tokenProvider = tokenProvider;
    }

    [AllowAnonymous]
    [EndpointName("Token_Auth")]
    [EndpointDescription("Log in.")]
    [HttpPost]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public string Auth(LoginViewModel model)
    {
        var claims = new[]
        {
            new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
            new Claim("organization_data",
                $$"""
                {
                    "{{string.Empty}}": {
                        "id": "{{JsonEncodedText.Encode(string.IsNullOrEmpty(model.OrganizationId) ? string.Empty : model.OrganizationId).Value}}"
                    }
                }
                """),
            new Claim(ClaimTypes.NameIdentifier,
                string.IsNullOrEmpty(model.UserId) ? string.Empty : model.UserId),
            new Claim("SessionId", model.SessionId)
        };

        return _tokenProvider.Generate(claims);
    }
}
