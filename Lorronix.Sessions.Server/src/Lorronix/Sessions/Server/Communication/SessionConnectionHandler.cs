/*
 * Tracks which session each connection belongs to and broadcasts connection counts to the members
 * of that session. Connect sends a validation message to the new connection and records it in the
 * connection map. It then compares the organization's count for that client id against the limit
 * taken from the claims, stamps the session's LastActivity in the database and pushes updated
 * counts. Disconnect removes the map entry and repeats the stamping and the broadcast. Every
 * outgoing message names its client-side method in a SignalRMethodName header, and every send uses
 * CancellationToken.None.
 */
using System.Security.Claims;
using Microsoft.EntityFrameworkCore;
using Lorronix.Library.Constants.Auth;
using Lorronix.Library.Services.Communication;
using Lorronix.Sessions.Persistence;
using Lorronix.Sessions.Server.Analytics;
using Lorronix.Communication.Constants;
using Microsoft.Extensions.Logging;

namespace Lorronix.Sessions.Server.Communication;

internal sealed class SessionConnectionHandler : ISessionHandler
{
    internal const string CloseSessionMethodName = "SessionClosed";
    internal const string OrganizationConnectionListUpdatedMethodName = "OrganizationConnectionListUpdated";
    internal const string SessionConnectionListUpdatedMethodName = "SessionConnectionListUpdated";
    /// <summary>
    /// Used when the claims carry no limit; with -1, any count of 1 or more exceeds the limit in
    /// Connect's comparison.
    /// </summary>
    internal const int MaxConcurrentConnectionsDefaultValue = -1;

    private readonly IAnalyticsService _analyticsService;
    private readonly IConnectionMap _connectionMap;
    private readonly ILogger<SessionConnectionHandler> _logger;
    private readonly IServerMessageSenderService _serverMessageSenderService;
    private readonly SessionsDbContext _sessionsDbContext;

    public SessionConnectionHandler(IAnalyticsService analyticsService, IConnectionMap connectionMap, ILogger<SessionConnectionHandler> logger, IServerMessageSenderService serverMessageSenderService, SessionsDbContext sessionsDbContext)
    {
        _analyticsService = analyticsService;
        _connectionMap = connectionMap;
        _logger = logger;
        _serverMessageSenderService = serverMessageSenderService;
        _sessionsDbContext = sessionsDbContext;
    }

    public async Task CloseSession(string sessionId, CancellationToken cancellationToken)
    {
        // Sends SessionClosed with an empty argument list to each connection the map lists for the
        // session, one connection at a time.
        foreach (var connectionId in _connectionMap.GetSessionConnectionsIds(sessionId))
        {
            await _serverMessageSenderService.Send(connectionId, [], new Dictionary<string, object>(StringComparer.Ordinal)
            {
                { "SignalRMethodName", CloseSessionMethodName }
            }, CancellationToken.None);
        }
    }

    public async Task Connect(ConnectionData connectionData)
    {
        // The connection id of the current connection
        var connectionId = connectionData.ConnectionId;
        
        var organizationId = connectionData.OrganizationId;
        var sessionId = connectionData.SessionId;
        var userId = connectionData.UserId;
        var clientId = connectionData.ClientId;

        // Validate connection
        await _serverMessageSenderService.Send(connectionId, [
            new ServerConnectionValidationVO
            {
                ConnectionId = connectionId,
                ClientIdName = clientId
            }
        ], new Dictionary<string, object>(StringComparer.Ordinal)
        {
            { "SignalRMethodName", RPC.ValidateConnection }
        }, CancellationToken.None);

        // Get the current max concurrent connections
        var maxConcurrentConnections = GetMaxConcurrentConnections(connectionData.Claims);

        // The connection id, session id and user id inside the connection map
        _connectionMap.AddConnection(connectionId, organizationId, sessionId, userId, clientId);

        // Logger concurrent connections
        var organizationConcurrentConnections = _connectionMap.GetOrganizationConnectionCount(organizationId, clientId);
        // The check runs after the add, so the new connection is included: with a limit of 5, the
        // sixth connection with the same client id reports 6 against 5. This only reports to
        // analytics, and the connection is kept.
        if (organizationConcurrentConnections > maxConcurrentConnections)
        {
            _analyticsService.ConcurrentConnectionLimitReached(organizationConcurrentConnections, maxConcurrentConnections);
        }

        // FirstAsync throws InvalidOperationException if no session row has this id, and Connect
        // does not catch it, so the map entry added above stays until Disconnect removes it.
        await UpdateSessionLastActivity(sessionId, CancellationToken.None);
        await SendConnectionCounts(clientId, organizationId, sessionId, organizationConcurrentConnections, maxConcurrentConnections);

        _analyticsService.JoinSession(sessionId);
    }

    public async Task Disconnect(ConnectionData connectionData)
    {
        var connectionId = connectionData.ConnectionId;

        try
        {
            // Organization, session, user and client ids are read from the map rather than from
            // the claims, so the removal matches exactly what Connect stored.
            var connection = _connectionMap.GetConnection(connectionId);

            var clientId = connection.Item1.ClientId;
            var organizationId = connection.Item2;
            var sessionId = connection.Item3;
            var userId = connection.Item1.UserId;

            // Remove the connection from the map
            _connectionMap.RemoveConnection(connectionId, organizationId, sessionId, userId, clientId);

            // Get the current max concurrent connections
            var maxConcurrentConnections = GetMaxConcurrentConnections(connectionData.Claims);

            // Logger concurrent connections
            var organizationConcurrentConnections = _connectionMap.GetOrganizationConnectionCount(organizationId, clientId);

            await UpdateSessionLastActivity(sessionId, CancellationToken.None);
            await SendConnectionCounts(clientId, organizationId, sessionId, organizationConcurrentConnections, maxConcurrentConnections);

            // The duration is measured from the UTC time stored when the connection was added.
            _analyticsService.LeaveSession(sessionId, DateTime.UtcNow - connection.Item1.Date);
        }
        catch (InvalidOperationException)
        {
            // Reached when the map has no entry for the id, and also for any other
            // InvalidOperationException in the block, such as FirstAsync finding no session row;
            // the remaining steps are then skipped.
            _logger.ErrorDisconnectingFoundNoConnection();
        }
    }

    /// <summary>
    /// Sends the organization count for the caller's client id to every connection of the session.
    /// Then, for each known client id, it sends the session count and, when the caller's client id
    /// is not one IsClient accepts, the organization count as well. The IsClient test uses the
    /// caller's id, so it gives the same answer on every iteration.
    /// </summary>
    private async Task SendConnectionCounts(string clientId, string organizationId, string sessionId, int organizationConcurrentConnections, int maxConcurrentConnections)
    {
        // Send the current connection count in the session
        await SendOrganizationConnectionListUpdated(sessionId, clientId, organizationConcurrentConnections, maxConcurrentConnections);

        foreach (var clientClientId in Lorronix.Communication.Constants.ClientIdNames.GetClients())
        {
            if (!Lorronix.Communication.Constants.ClientIdNames.IsClient(clientId))
            {
                var organizationConnectionCount = _connectionMap.GetOrganizationConnectionCount(organizationId, clientClientId);

                await SendOrganizationConnectionListUpdated(sessionId, clientClientId, organizationConnectionCount, maxConcurrentConnections);
            }

            var sessionConnectionCount = _connectionMap.GetSessionConnectionCount(sessionId, clientClientId);
            await SendSessionConnectionListUpdated(sessionId, clientClientId, sessionConnectionCount, maxConcurrentConnections);
        }
    }

    /// <summary>
    /// Loads the session row by id, sets LastActivity to the current UTC time and saves
    /// immediately, on every connect and every disconnect.
    /// </summary>
    private async Task UpdateSessionLastActivity(string sessionId, CancellationToken cancellationToken)
    {
        var session = await _sessionsDbContext.Sessions
            .FirstAsync(s => s.SessionId.Equals(sessionId), cancellationToken);

        session.LastActivity = DateTime.UtcNow;

        await _sessionsDbContext.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Sends the client id, its current count and the limit as three positional arguments to each
    /// session member. The map is read again here, so on Connect the new connection receives its
    /// own update, and on Disconnect the departed one does not.
    /// </summary>
    private async Task SendOrganizationConnectionListUpdated(string sessionId, string clientId, int currentConnections, int maxConnections)
    {
        foreach (var connectionId in _connectionMap.GetSessionConnectionsIds(sessionId))
        {
            await _serverMessageSenderService.Send(connectionId, [
                clientId,
                currentConnections,
                maxConnections
            ], new Dictionary<string, object>(StringComparer.Ordinal)
            {
                { "SignalRMethodName", OrganizationConnectionListUpdatedMethodName }
            }, CancellationToken.None);
        }
    }

    /// <summary>
    /// Same payload as the organization update, but sent under the SessionConnectionListUpdated
    /// method name.
    /// </summary>
    private async Task SendSessionConnectionListUpdated(string sessionId, string clientId, int currentConnections, int maxConnections)
    {
        foreach (var connectionId in _connectionMap.GetSessionConnectionsIds(sessionId))
        {
            await _serverMessageSenderService.Send(connectionId, [
                clientId,
                currentConnections,
                maxConnections
            ], new Dictionary<string, object>(StringComparer.Ordinal)
            {
                { "SignalRMethodName", SessionConnectionListUpdatedMethodName }
            }, CancellationToken.None);
        }
    }

    private int GetMaxConcurrentConnections(ClaimsPrincipal claims)
    {
        var maxConcurrentConnections = claims.GetMaxConcurrentConnections();

        return GetMaxConcurrentConnections(maxConcurrentConnections);
    }

    /// <summary>
    /// A null limit logs a warning and returns -1; any other value, including 0 or a negative
    /// number, is returned unchanged.
    /// </summary>
    internal int GetMaxConcurrentConnections(int? maxConcurrentConnections)
    {
        // Handle exceptional maxConcurrentConnections missing.
        if (maxConcurrentConnections == null)
        {
            _logger.LogWarning("The max concurrent connections attribute is not configured correctly. Fallback to a default value ({Value}).", MaxConcurrentConnectionsDefaultValue);

            maxConcurrentConnections = MaxConcurrentConnectionsDefaultValue;
        }

        return maxConcurrentConnections.Value;
    }
}
