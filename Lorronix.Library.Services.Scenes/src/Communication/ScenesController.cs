using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Lorronix.Library.Services.Scenes.Data;

namespace Lorronix.Library.Services.Scenes.Communication;

/// <summary>
/// Provides API endpoints for retrieving scene information.
/// </summary>
/// <remarks>The ScenesController exposes HTTP endpoints that allow clients to query for the lobby scene, retrieve
/// details about a specific scene, or list all available scenes. This controller is intended to be used within an
/// ASP.NET Core application and relies on the IScenesService for scene retrieval. All endpoints require authorization
/// and return standard HTTP status codes for success and error conditions.</remarks>
[Microsoft.AspNetCore.Mvc.Route("api/[controller]")]
[Microsoft.AspNetCore.Mvc.ApiController]
public class ScenesController : Microsoft.AspNetCore.Mvc.ControllerBase
{
    #region Fields

    /// <summary>
    /// Injected once per controller instance and never reassigned; every endpoint delegates to it.
    /// </summary>
    private readonly IScenesService _scenesService;

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ScenesController"/> class with the specified scenes service.
    /// </summary>
    /// <param name="scenesService">The service used to retrieve scene information.</param>
    public ScenesController(IScenesService scenesService)
    {
        _scenesService = scenesService;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Retrieves the scene data for the lobby scene, if available.
    /// </summary>
    /// <returns>An <see cref="ActionResult{T}"/> containing the lobby scene if found; otherwise, a 404 Not Found response with
    /// problem details if no lobby scene is available.</returns>
    [Microsoft.AspNetCore.Routing.EndpointName("Scenes_GetLobbyScene")]
    [Microsoft.AspNetCore.Http.EndpointDescription("Get the lobby scene.")]
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Mvc.HttpGet("lobbyScene")]
    [Microsoft.AspNetCore.Mvc.ProducesResponseType(200)]
    [Microsoft.AspNetCore.Mvc.ProducesResponseType(404)]
    public async Task<Microsoft.AspNetCore.Mvc.ActionResult<SceneData>> GetLobbyScene()
    {
        // CancellationToken.None means an aborted request does not cancel the lookup; it runs to
        // completion even if the client has gone.
        SceneData? lobbyScene = await _scenesService.GetLobbyScene(CancellationToken.None);

        // The service signals an absent lobby scene with null rather than an exception, so this
        // check is the only path to the 404 response.
        if (lobbyScene is null)
        {
            return NotFound(new ProblemDetails
            {
                Title = "Lobby scene not found",
                Detail = "There is no lobby scene available."
            });
        }

        // The implicit conversion to ActionResult wraps the scene as a 200 response; no other
        // status is produced on success.
        return lobbyScene;
    }

    /// <summary>
    /// Retrieves all available scenes asynchronously.
    /// </summary>
    /// <returns>An <see cref="ActionResult{T}"/> containing an array of <see cref="SceneData"/> objects representing all
    /// available scenes.</returns>
    [Microsoft.AspNetCore.Routing.EndpointName("Scenes_GetAllScenes")]
    [Microsoft.AspNetCore.Http.EndpointDescription("Get all the scenes.")]
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Mvc.HttpGet("")]
    [Microsoft.AspNetCore.Mvc.ProducesResponseType(200)]
    public async Task<Microsoft.AspNetCore.Mvc.ActionResult<IEnumerable<SceneData>>> GetAllScenes()
        => (await _scenesService.GetAllScenes(CancellationToken.None)).ToArray();

    /// <summary>
    /// Retrieves scene data for the specified scene identifier and version.
    /// </summary>
    /// <param name="identifier">The unique identifier of the scene to retrieve.</param>
    /// <param name="version">The version of the scene to retrieve. Specify to get data for a particular scene version.</param>
    /// <returns>An <see cref="ActionResult{T}"/> containing the scene data if found; otherwise, a 404 Not Found response with
    /// details if the scene does not exist.</returns>
    [Microsoft.AspNetCore.Routing.EndpointName("Scenes_GetScene")]
    [Microsoft.AspNetCore.Http.EndpointDescription("Get a scene.")]
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Mvc.HttpGet("{identifier}")]
    [Microsoft.AspNetCore.Mvc.ProducesResponseType(200)]
    [Microsoft.AspNetCore.Mvc.ProducesResponseType(404)]
    public async Task<Microsoft.AspNetCore.Mvc.ActionResult<SceneData>> GetScene(string identifier, [Microsoft.AspNetCore.Mvc.FromQuery] string version)
    {
        // Identifier comes from the route and version from the query string; both go to the
        // service unchanged, and a null result is the only case that becomes 404.
        SceneData? scene = await _scenesService.GetScene(identifier, version, CancellationToken.None);

        if (scene is null)
        {
            // The detail echoes both inputs so the caller can see which identifier and version
            // pair was missing.
            return NotFound(new ProblemDetails
            {
                Title = "Scene not found",
                Detail = $"No scene was found: [Identifier = {identifier}] [Version = {version}]"
            });
        }

        return scene;
    }

    #endregion
}
