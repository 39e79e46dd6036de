/*
 * Serves REST endpoints under api/Sessions that let the authenticated caller list, read, create,
 * update and delete sessions. User, organization, networking server, connection limit and region
 * all come from the caller's claims. Sessions returned to callers are loaded through GetSession or
 * ReadSessions, and OverrideHost then fills an empty NetworkingHostUrl with the URL the provider
 * returns for the session's Version. Post and Put build a fresh Session whose host is null, run
 * OverrideHost on it and only then hand it to the data manager. Put and Delete load the session
 * first and answer 404 when it is missing, or 403 when the caller's user or organization differs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Lorronix.Library.Services.Sessions;
using Lorronix.Sessions.Server.DAL;
using Lorronix.Sessions.Server.Model;

namespace Lorronix.Sessions.Server.Controllers;

[Route("api/[controller]")]
[ApiController]
public class SessionsController : ControllerBase
{
    /// <summary>
    /// Supplies generated session ids and checks whether a client-chosen id is still free; only
    /// Post uses it.
    /// </summary>
    private readonly IAvailableSessionIdProvider _availableSessionIdProvider;
    private readonly ILogger<SessionsController> _logger;
    /// <summary>
    /// Every read, create, update and delete in this controller goes through this storage access.
    /// </summary>
    private readonly ISessionDataManager _sessionDataManager;
    /// <summary>
    /// Only Delete uses it, to close the live session after the stored record is removed.
    /// </summary>
    private readonly Communication.ISessionHandler _sessionHandler;
    /// <summary>
    /// Maps a session's major.minor Version string to a networking server URI; a null answer leaves
    /// the host empty.
    /// </summary>
    private readonly INetworkServerUrlProvider _networkServerUrlProvider;
    /// <summary>
    /// Resolves the localized titles and details used in the ProblemDetails responses.
    /// </summary>
    private readonly IStringLocalizer _stringLocalizer;

    public SessionsController(IAvailableSessionIdProvider availableSessionIdProvider, ILogger<SessionsController> logger,
        ISessionDataManager sessionDataManager, Communication.ISessionHandler sessionHandler,
        INetworkServerUrlProvider networkServerUrlProvider, IStringLocalizer stringLocalizer)
    {
        _availableSessionIdProvider = availableSessionIdProvider;
        _logger = logger;
        _sessionDataManager = sessionDataManager;
        _sessionHandler = sessionHandler;
        _networkServerUrlProvider = networkServerUrlProvider;
        _stringLocalizer = stringLocalizer;
    }

    [Authorize]
    [EndpointName("Sessions_GetAll")]
    [EndpointDescription("Get the sessions created in the user's organization.")]
    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public async Task<ActionResult<IEnumerable<SessionModel>>> GetAll()
    {
        // The caller's organization scopes the listing; ReadSessions fills each session's host
        // before conversion to API models.
        var organizationId = User?.GetOrganizationId();
        var sessions = await ReadSessions(organizationId);
        var sessionModels = ConvertToSessionModels(sessions);

        return Ok(sessionModels);
    }

    [Authorize]
    [EndpointName("Sessions_Get")]
    [EndpointDescription("Get a session.")]
    [HttpGet("{sessionId}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status412PreconditionFailed)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status426UpgradeRequired)]
    public async Task<ActionResult<SessionModel>> Get(string sessionId, [FromHeader(Name = "X-Lorronix-Version")] string lorronixVersion)
    {
        // GetSession also fills an empty NetworkingHostUrl, so the returned model carries a host
        // whenever the provider knows the session's version.
        var sessionResult = await GetSession(sessionId);

        // Any failed lookup result, whatever its errors, is reported as 404 with the localized
        // not-found texts.
        if (!sessionResult.IsSuccess)
        {
            return NotFound(new ProblemDetails
            {
                Title = _stringLocalizer["SessionJoinNotFoundTitle"],
                Detail = _stringLocalizer["SessionJoinNotFound", sessionId]
            });
        }

        return Ok(ConvertToSessionModel(sessionResult.Value));
    }

    [Authorize]
    [EndpointName("Sessions_Post")]
    [EndpointDescription("Create a session.")]
    [HttpPost]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status412PreconditionFailed)]
    public async Task<ActionResult<SessionCreateResponseModel>> Post(SessionCreateRequestModel sessionModel,
        [FromHeader(Name = "X-Lorronix-Version")] string lorronixVersion)
    {
        // These claim-derived ids become the session's owner, which Put and Delete later compare
        // against the caller.
        var userId = User?.GetUserId();
        var organizationId = User?.GetOrganizationId();
        // Version.Parse throws on a missing or malformed header such as "abc" or "2". A header of
        // "2.5.1" parses and is reduced below to "2.5".
        var clientVersion = Version.Parse(lorronixVersion);
        // Only major and minor are kept, so clients 2.5.0 and 2.5.9 store the same Version and
        // resolve to the same networking server.
        var clientVersionAsString = GetVersionAsString(clientVersion);

        // Acquire a session id
        var sessionId = sessionModel.SessionId;

        // Both null and empty mean the server chooses the id.
        if (string.IsNullOrEmpty(sessionId))
        {
            sessionId = await _availableSessionIdProvider.GetAvailableSessionId();
        }
        else
        {
            // Check the client-supplied session id is available
            var isSessionIdAvailable = await _availableSessionIdProvider.IsAvailable(sessionId);
            // A taken id yields a 400 problem response with the duplicated-id texts, and nothing
            // is stored.
            if (!isSessionIdAvailable)
            {
                return Problem(_stringLocalizer["SessionCreateDuplicatedSessionId"], statusCode: StatusCodes.Status400BadRequest, title: _stringLocalizer["SessionCreateDuplicatedSessionIdTitle"]);
            }
        }

        // Networking server, connection limit and region are read from claims inside
        // CreateSessionModel, not from the request body.
        var session = CreateSessionModel(sessionId, sessionModel, userId, organizationId, clientVersionAsString);

        // This runs before Create so the host resolved for the client version is on the session
        // handed to storage. If the provider returns null, the host stays null and an error is
        // logged.
        OverrideHost(session);
        await _sessionDataManager.Create(session);

        // Reloads the stored session through GetSession and answers with its id alone.
        var createdSessionResult = await GetSession(session.SessionId);
        var createdSession = createdSessionResult.Value;

        return Ok(new SessionCreateResponseModel
        {
            SessionId = createdSession.SessionId
        });
    }

    [Authorize]
    [EndpointName("Sessions_DeleteAll")]
    [EndpointDescription("Delete all sessions.")]
    [HttpDelete]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    public async Task<IActionResult> DeleteAll()
    {
        var organizationId = User?.GetOrganizationId();
        var userId = User?.GetUserId();

        // Sessions are fetched by organization, then kept only when UserId matches the caller with
        // case-sensitive ordinal comparison. The Id property, not SessionId, is collected for
        // deletion.
        var sessionIdsToDelete = (await _sessionDataManager.GetAll(organizationId))
            .Where(s => s.UserId.Equals(userId, StringComparison.Ordinal)).Select(s => s.Id).ToArray();

        // This is called with an empty array when the caller owns no sessions; the response is 204
        // either way.
        await _sessionDataManager.DeleteAll(sessionIdsToDelete);

        return NoContent();
    }

    [Authorize]
    [EndpointName("Sessions_Delete")]
    [EndpointDescription("Delete a session.")]
    [HttpDelete("{sessionId}")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType<ProblemDetails>(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> Delete(string sessionId)
    {
        var userId = User?.GetUserId();
        var organizationId = User?.GetOrganizationId();

        // The session is looked up by the route's session id; any failed lookup becomes 404.
        var sessionResult = await GetSession(sessionId);

        if (!sessionResult.IsSuccess)
        {
            return NotFound(new ProblemDetails
            {
                Title = _stringLocalizer["SessionJoinNotFoundTitle"],
                Detail = _stringLocalizer["SessionJoinNotFound", sessionId]
            });
        }

        var session = sessionResult.Value;

        // Both the owning user and the organization must match the caller's claims, ignoring
        // letter case. Any mismatch returns 403 and leaves the session untouched.
        if (!session.UserId.Equals(userId, StringComparison.OrdinalIgnoreCase) ||
            !session.OrganizationId.Equals(organizationId, StringComparison.OrdinalIgnoreCase))
        {
            return StatusCode(StatusCodes.Status403Forbidden, new ProblemDetails
            {
                Title = _stringLocalizer["SessionDeleteErrorTitle"],
                Detail = _stringLocalizer["SessionDeleteError", sessionId]
            });
        }

        // The stored record is removed first, then the live session is closed with
        // CancellationToken.None, so closing is not tied to request cancellation.
        await _sessionDataManager.Delete(sessionId);
        await _sessionHandler.CloseSession(sessionId, CancellationToken.None);

        return NoContent();
    }

    [Authorize]
    [EndpointName("Sessions_Put")]
    [EndpointDescription("Update a session.")]
    [HttpPut("{sessionId}")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    public async Task<IActionResult> Put(string sessionId, SessionUpdateRequestModel sessionModel, [FromHeader(Name = "X-Lorronix-Version")] string lorronixVersion)
    {
        var userId = User?.GetUserId();
        var organizationId = User?.GetOrganizationId();

        var sessionResult = await GetSession(sessionId);

        if (!sessionResult.IsSuccess)
        {
            return NotFound(new ProblemDetails
            {
                Title = _stringLocalizer["SessionJoinNotFoundTitle"],
                Detail = _stringLocalizer["SessionJoinNotFound", sessionId]
            });
        }

        var session = sessionResult.Value;

        if (!session.UserId.Equals(userId, StringComparison.OrdinalIgnoreCase) ||
            !session.OrganizationId.Equals(organizationId, StringComparison.OrdinalIgnoreCase))
        {
            return StatusCode(StatusCodes.Status403Forbidden, new ProblemDetails
            {
                Title = _stringLocalizer["SessionUpdateErrorTitle"],
                Detail = _stringLocalizer["SessionUpdateError", sessionId]
            });
        }

        // Networking server, connection limit, region and version are carried over from the stored
        // session, so an update cannot change them. The body supplies only description,
        // application, scenes and default scene index, and Date is reset to the current UTC time.
        var conservedNetworkServerId = session.NetworkingServerId;
        var conservedMaxConnections = session.MaxConnections;
        var conservedRegion = session.Region;
        var conservedVersion = session.Version;

        // UserId and OrganizationId are written from the caller's claims. After the
        // case-insensitive ownership check these equal the stored values except perhaps in letter
        // case, and the caller's casing replaces the stored one.
        var updatedSession = UpdateSessionModel(sessionId, sessionModel, userId, organizationId,
            conservedNetworkServerId,
            conservedMaxConnections, conservedRegion, conservedVersion);
        // UpdateSessionModel reset the host to null, so every update re-resolves it from the
        // conserved version before storing.
        OverrideHost(updatedSession);
        await _sessionDataManager.Update(sessionId, updatedSession);

        return NoContent();
    }

    /// <summary>
    /// Builds a new Session dated now in UTC with its host left null for OverrideHost to fill.
    /// Server id, connection limit and region come from the caller's claims rather than the
    /// request.
    /// </summary>
    private Session CreateSessionModel(string sessionId, SessionCreateRequestModel sessionModel, string userId,
        string organizationId, string clientVersionAsString)
    {
        var networkServerId = User?.GetNetworkServerId();
        var maxSessionConnections = User?.GetMaxSessionConnections();
        var region = User?.GetRegion();

        return new Session
        {
            SessionId = sessionId,
            Date = DateTime.UtcNow,
            Description = sessionModel.Description,
            UserId = userId,
            OrganizationId = organizationId,
            NetworkingHostUrl = null,
            NetworkingServerId = networkServerId,
            MaxConnections = maxSessionConnections,
            Region = region,
            Version = clientVersionAsString,
            Application = sessionModel.Application,
            Scenes = sessionModel.Scenes,
            DefaultSceneIndex = sessionModel.DefaultSceneIndex
        };
    }

    /// <summary>
    /// Same shape as CreateSessionModel but static: Put passes in every claim-derived field, which
    /// lets it carry stored values forward, and the last parameter fills Version.
    /// </summary>
    private static Session UpdateSessionModel(string sessionId, SessionUpdateRequestModel sessionModel, string userId,
        string organizationId, string networkingServerId, int? maxConnections, string region, string clientVersionAsString)
    {
        return new Session
        {
            SessionId = sessionId,
            Date = DateTime.UtcNow,
            Description = sessionModel.Description,
            UserId = userId,
            OrganizationId = organizationId,
            NetworkingHostUrl = null,
            NetworkingServerId = networkingServerId,
            MaxConnections = maxConnections,
            Region = region,
            Version = clientVersionAsString,
            Application = sessionModel.Application,
            Scenes = sessionModel.Scenes,
            DefaultSceneIndex = sessionModel.DefaultSceneIndex
        };
    }

    /// <summary>
    /// On success, fills the host on the loaded instance and returns a fresh Ok result wrapping it.
    /// A failed result is returned unchanged, with its errors.
    /// </summary>
    private async Task<FluentResults.Result<Session>> GetSession(string sessionId)
    {
        var sessionResult = await _sessionDataManager.Get(sessionId);

        if (sessionResult.IsSuccess)
        {
            OverrideHost(sessionResult.Value);

            return FluentResults.Result.Ok(sessionResult.Value);
        }

        return sessionResult;
    }

    /// <summary>
    /// OverrideHost mutates the sessions it enumerates. The caller sees those changes only if
    /// enumerating the returned sequence again yields the same instances, as a list or array does.
    /// </summary>
    private async Task<IEnumerable<Session>> ReadSessions(string organizationId)
    {
        var sessions = await _sessionDataManager.GetAll(organizationId);
        OverrideHost(sessions);
        return sessions;
    }

    /// <summary>
    /// Copies the session's fields one to one into the API model; the Id property is not copied.
    /// </summary>
    private static SessionModel ConvertToSessionModel(Session session)
    {
        return new SessionModel
        {
            SessionId = session.SessionId,
            Date = session.Date,
            Description = session.Description,
            OrganizationId = session.OrganizationId,
            UserId = session.UserId,
            NetworkingHostUrl = session.NetworkingHostUrl,
            NetworkingServerId = session.NetworkingServerId,
            MaxConnections = session.MaxConnections,
            Region = session.Region,
            Version = session.Version,
            Application = session.Application,
            Scenes = session.Scenes,
            DefaultSceneIndex = session.DefaultSceneIndex
        };
    }

    /// <summary>
    /// Keeps the input order; an empty sequence gives an empty list.
    /// </summary>
    private static List<SessionModel> ConvertToSessionModels(IEnumerable<Session> sessions)
    {
        List<SessionModel> sessionModels = [];
        foreach (var session in sessions)
        {
            sessionModels.Add(ConvertToSessionModel(session));
        }

        return sessionModels;
    }

    /// <summary>
    /// Wraps the single session in a one-element collection and reuses the sequence overload.
    /// </summary>
    private void OverrideHost(Session session)
    {
        OverrideHost([session]);
    }

    private void OverrideHost(IEnumerable<Session> sessions)
    {
        // Only sessions whose host is null, empty or whitespace are touched, so a host already
        // present is never replaced. For example, a session with Version "2.5" and no host gets
        // the provider's URI for "2.5" as a string. If the provider returns null, the host stays
        // empty and an error naming "2.5" is logged.
        foreach (var session in sessions.Where(s => string.IsNullOrWhiteSpace(s.NetworkingHostUrl)))
        {
            var networkingServerUrl = _networkServerUrlProvider.Get(session.Version);

            if (networkingServerUrl != null)
            {
                session.NetworkingHostUrl = networkingServerUrl.ToString();
            }
            else
            {
                _logger.LogError("No servers found for specific client version: {Version}.", session.Version);
            }
        }
    }

    /// <summary>
    /// Formats the version as major.minor with invariant culture, so 3.12.4 becomes "3.12"; build
    /// and revision are dropped.
    /// </summary>
    private static string GetVersionAsString(Version version)
    {
        return version.Major.ToString(CultureInfo.InvariantCulture) + "." + version.Minor.ToString(CultureInfo.InvariantCulture);
    }
}
