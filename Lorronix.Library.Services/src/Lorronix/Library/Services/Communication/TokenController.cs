/*
 * Exposes POST api/token to anonymous callers and turns a machine name and type into a signed
 * token through the token provider. Because of ApiController, a missing required field returns 400
 * before Auth runs.
 */
using System.Collections.Generic;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Lorronix.Library.Services.Communication;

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
    [HttpPost]
    [Consumes("application/json")]
    [ProducesResponseType(200)]
    public ActionResult<string> Auth(LoginViewModel model)
    {
        // A fresh GUID in jti makes every issued token distinct, even for identical requests.
        IEnumerable<Claim> claims = new[]
        {
            new Claim("jti", System.Guid.NewGuid().ToString()),
            new Claim("machineName", model.MachineName),
            new Claim("type", model.Type)
        };

        return _tokenProvider.Generate(claims);
    }
}
