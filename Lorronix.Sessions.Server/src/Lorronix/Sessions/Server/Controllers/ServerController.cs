/*
 * Serves one anonymous GET endpoint under the controller's route at "time". It returns the
 * server's current clock as a UTC DateTime with a 200 response.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Lorronix.Sessions.Server.Controllers;

[Route("api/[controller]")]
[ApiController]
public class ServerController : ControllerBase
{
	/// <summary>
	/// Gets the server time.
	/// </summary>
	/// <returns>The server time.</returns>
	[EndpointName("Server_GetTime")]
	[EndpointDescription("Get the server time.")]
	[AllowAnonymous]
	[Route("time")]
	[HttpGet]
	[ProducesResponseType(StatusCodes.Status200OK)]
	public ActionResult<DateTime> GetTime()
	{
		return DateTime.UtcNow;
	}
}
