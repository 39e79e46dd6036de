/*
 * Holds one connection's identity: its connection id, HTTP context and claims, plus a session id
 * resolved once when the object is built. Organization, user and client ids are re-read from the
 * claims or request on each access.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace Lorronix.Sessions.Server.Communication;

public class ConnectionData
{
    public ClaimsPrincipal Claims { get; }
    public string ConnectionId { get; }
    public HttpContext Context { get; }
    public string SessionId { get; }
    public string OrganizationId => Claims.GetOrganizationId();
    public string UserId => Claims.GetUserId();
    public string? ClientId => Context.Request.GetLorronixClientId();

    public ConnectionData(
        string connectionId,
        HttpContext context,
        ClaimsPrincipal claims
    )
    {
        Claims = claims;
        ConnectionId = connectionId;
        Context = context;
        // This must run after Claims and Context are assigned, because GetSessionId reads both.
        SessionId = GetSessionId();
    }

    #region Helpers

    private string GetSessionId()
    {
        var sessionId = Context.Request.GetLorronixSessionId();
        if (string.IsNullOrEmpty(sessionId))
        {
            var claimSessionId = Claims.GetSessionId();
            if (!string.IsNullOrEmpty(claimSessionId))
            {
                sessionId = claimSessionId;
            }
        }

        // The request's session id wins over the claim's. If both are null or empty, the
        // connection gets "default".
        return string.IsNullOrEmpty(sessionId)
            ? "default"
            : sessionId;
    }

    #endregion
}
