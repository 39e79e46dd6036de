/*
 * Exposes an anonymous POST api/Account/login endpoint. It builds claims from the posted client ID
 * and machine name and returns the token the injected provider generates from them.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Lorronix.Applications.Server.Tokens;
using Lorronix.Applications.Server.ViewModels;

namespace Lorronix.Applications.Server.Controllers;

[Route("api/[controller]")]
[ApiController]
public class AccountController : ControllerBase
{
    private readonly ITokenProviderService _tokenProvider;

    public AccountController(ITokenProviderService tokenProvider)
    {
        _tokenProvider = tokenProvider;
    }

    [AllowAnonymous]
    [HttpPost("login")]
    [Consumes("application/json")]
    [ProducesResponseType(200)]
    [EndpointName("Account_Login")]
    [EndpointDescription("Log in.")]
    public ActionResult<string> Login(LoginViewModel model)
    {
        // A fresh GUID as jti gives every login a distinct token ID, even for the same client and
        // machine.
        IEnumerable<Claim> claims =
        [
            new Claim("jti", Guid.NewGuid().ToString()),
            new Claim("clientId", model.ClientId),
            new Claim("machineName", model.MachineName)
        ];

        return _tokenProvider.Generate(claims);
    }
}
