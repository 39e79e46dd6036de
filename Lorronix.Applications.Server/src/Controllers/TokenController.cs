/*
 * Accepts a JSON login body without authentication and returns a token that the injected provider
 * builds from a fresh unique ID plus the client and machine names in the body.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Lorronix.Applications.Server.Tokens;
using Lorronix.Applications.Server.ViewModels;

namespace Lorronix.Applications.Server.Controllers;
[Route("api/[controller]")]
[ApiController]
public class TokenController:ControllerBase
{
    private readonly ITokenProviderService _tokenProvider;

    public TokenController(ITokenProviderService tokenProvider)
    {
        _tokenProvider = tokenProvider;
    }

    [AllowAnonymous]
    [HttpPost]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [EndpointName("Token_Auth")]
    public ActionResult<string> Auth(LoginViewModel model)
    {
        // The Jti claim gets a new GUID on every call, so two requests with identical bodies still
        // yield tokens with different IDs.
        var claims = new[]
        {
            new Claim(JwtRegisteredClaimNames.Jti,Guid.NewGuid().ToString()),
            new Claim("clientId",model.ClientId),
            new Claim("machineName",model.MachineName),
        };
        // The provider's string converts implicitly to ActionResult<string> and is sent as the
        // response body.
        return _tokenProvider.Generate(claims);
    }
}
