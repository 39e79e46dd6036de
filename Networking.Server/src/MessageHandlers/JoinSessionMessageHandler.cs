/*
 * Admits a connection into an existing session under a client ID taken from the message. A request
 * for a missing session is refused. Otherwise the client ID selects one of three paths: an
 * unregistered ID joins as a new client, a registered ID with no connection is reattached to this
 * connection, and a registered ID that still has a connection is denied. Each path sends its own
 * response straight to the joining connection and returns it. On success the handler records an
 * analytics join event, then reuses that response, trimmed to the joiner's own entry, as a notice
 * to every other session member.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Server.Analytics;
using Networking.Server.Sessions;

namespace Networking.Server.MessageHandlers;

[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
internal sealed class JoinSessionMessageHandler : ServerMessageHandler<JoinSessionMessage>
{
    private readonly IAnalyticsService _analyticsService;
    private readonly ILogger _logger;
    private readonly SessionManager _sessionManager;

    public JoinSessionMessageHandler(
        IAnalyticsService analyticsService,
        ILogger<JoinSessionMessageHandler> logger,
        IMessageProcessor messageProcessor, SessionManager sessionManager
    ) : base(messageProcessor)
    {
        _analyticsService = analyticsService;
        _logger = logger;
        _sessionManager = sessionManager;
    }

    public override void HandleValid(IClientConnection connection, JoinSessionMessage message)
    {
        ISession? joinSession = _sessionManager.GetSessionById(message.SessionId);

        if (joinSession is null)
        {
            _logger.LogWarning(
                "The client has tried to join a non-existing session: [ConnectionEndpoint = {ConnectionEndpoint}] [SessionId = {SessionId}]",
                connection.Connection.Endpoint, message.SessionId
            );
            // The refusal goes only to the requester, and the early return skips the broadcast and
            // the analytics event.
            SendResponseMessage(connection,
                new JoinSessionResponse { Success = false, ErrorCode = (int)JoinSessionResponse.ErrorType.SessionDoesNotExist });
            return;
        }

        SessionClients sessionClients = joinSession.SessionClients;
        JoinSessionResponse joinSessionResponse;

        // The connection is read before any path runs, so it reflects the state before
        // ConnectClient or ReconnectClient changes it. Together with IsRegistered it picks the
        // branch.
        IClientConnection? clientConnection = sessionClients.GetClientConnection(message.ClientId);

        if (!sessionClients.IsRegistered(message.ClientId))
        {
            joinSessionResponse = ConnectClient(connection, message, joinSession, sessionClients);
        }
        else if (clientConnection is null)
        {
            joinSessionResponse = ReconnectClient(connection, message, joinSession, sessionClients);
        }
        else
        {
            joinSessionResponse = DenyDuplicatedClient(connection, message);
        }

        if (joinSessionResponse.Success)
        {
            _logger.LogDebug(
                "Client joined Session: [ClientId = {ClientId}] [SessionId = {SessionId}] [ClientsCount {ClientsCount}]",
                connection.Connection.Endpoint, joinSession.SessionId, joinSession.ClientsCount
            );

            _analyticsService.JoinSession(joinSession.SessionId);

            // The joiner has already received the full client list; the same response is now cut
            // down to the joiner's own entry for everyone else. For example, with A and B present
            // and C joining, C got [A, B, C] and A and B get [C]. Both success paths add an entry
            // for message.ClientId, so index 0 exists.
            JoinSessionResponse.SessionClient[] selfClient = joinSessionResponse.Clients
                .Where(c => c.ClientId.Equals(message.ClientId, StringComparison.Ordinal)).ToArray();
            // IsSelf is cleared so the receivers see the entry as another client rather than
            // themselves.
            selfClient[0].IsSelf = false;
            joinSessionResponse.Clients = selfClient;

            // The joining connection is excluded because it already received its full response
            // from ConnectClient or ReconnectClient.
            joinSession.SendMessageExcept(joinSessionResponse, [connection]);
        }
    }

    private JoinSessionResponse ConnectClient(
        IClientConnection connection,
        JoinSessionMessage message,
        ISession joinSession,
        SessionClients sessionClients
    )
    {
        _logger.LogInformation(
            "New client connected: [SessionId = {SessionId}] [ConnectionEndpoint = {ConnectionEndpoint}]",
            message.SessionId, connection.Connection.Endpoint
        );

        // The client is added before the ID list is read, so GetClientIds includes the new ID. The
        // filter drops it so it appears exactly once, last, flagged IsNew and IsSelf.
        _sessionManager.AddClientToSession(joinSession, message.ClientId, connection);

        List<JoinSessionResponse.SessionClient> responseClients = new();
        JoinSessionResponse.SessionClient[] sessionClientResponse = sessionClients.GetClientIds()
            .Where(clientId => !clientId.Equals(message.ClientId, StringComparison.Ordinal))
            .Select(clientId => new JoinSessionResponse.SessionClient { IsNew = false, IsSelf = false, ClientId = clientId })
            .ToArray();
        responseClients.AddRange(sessionClientResponse);
        responseClients.Add(new JoinSessionResponse.SessionClient { IsNew = true, IsSelf = true, ClientId = message.ClientId });

        JoinSessionResponse joinSessionResponse = new()
        {
            Success = true,
            Clients = responseClients,
            SessionProperties = GetSessionProperties(joinSession)
        };

        SendResponseMessage(connection, joinSessionResponse);

        return joinSessionResponse;
    }

    private JoinSessionResponse ReconnectClient(
        IClientConnection connection,
        JoinSessionMessage message,
        ISession joinSession,
        SessionClients sessionClients
    )
    {
        _logger.LogInformation("Reconnection detected: [SessionId = {SessionId}] [ConnectionEndpoint = {ConnectionEndpoint}]",
            message.SessionId, connection.Connection.Endpoint
        );

        // Only the connection is swapped; the client keeps its ID and registration. It is
        // therefore listed first with IsNew false and IsSelf true, followed by the other members.
        sessionClients.UpdateClientConnection(message.ClientId, connection);

        List<JoinSessionResponse.SessionClient> responseClients =
        [
            new JoinSessionResponse.SessionClient { IsNew = false, IsSelf = true, ClientId = message.ClientId }
        ];

        JoinSessionResponse.SessionClient[] sessionClientResponse = sessionClients.GetClientIds()
            .Where(clientId => !clientId.Equals(message.ClientId, StringComparison.Ordinal))
            .Select(clientId => new JoinSessionResponse.SessionClient { IsNew = false, IsSelf = false, ClientId = clientId })
            .ToArray();
        responseClients.AddRange(sessionClientResponse);


        JoinSessionResponse joinSessionResponse = new()
        {
            Success = true,
            Clients = responseClients,
            SessionProperties = GetSessionProperties(joinSession)
        };

        SendResponseMessage(connection, joinSessionResponse);
        return joinSessionResponse;
    }

    /// <summary>
    /// The connection already registered for this client ID is left in place. Because Success is
    /// false, the caller neither broadcasts nor records analytics.
    /// </summary>
    private JoinSessionResponse DenyDuplicatedClient(IClientConnection connection, JoinSessionMessage message)
    {
        _logger.LogInformation(
            "Duplicated connection attempt detected: [SessionId = {SessionId}] [ConnectionEndpoint = {ConnectionEndpoint}]",
            message.SessionId, connection.Connection.Endpoint
        );

        JoinSessionResponse joinSessionResponse = new()
        {
            Success = false,
            ErrorCode = (int)JoinSessionResponse.ErrorType.AlreadyInSession,
        };

        SendResponseMessage(connection, joinSessionResponse);
        return joinSessionResponse;
    }

    /// <summary>
    /// Copies the session's properties into a new dictionary with ordinal key comparison,
    /// converting each value to MessageParam through a cast.
    /// </summary>
    private static Dictionary<string, MessageParam> GetSessionProperties(ISession session)
    {
        return session.Properties
            .ToDictionary(kvp => kvp.Key, kvp => (MessageParam)kvp.Value,
                StringComparer.Ordinal
            );
    }

    public override void HandleInvalid(IClientConnection connection, JoinSessionMessage message,
        ServerMessageHandlerStatus status)
    {
        // Every invalid status raises NotSupportedException; this handler has no NotInSession
        // reply.
        throw new NotSupportedException($"Status not handled: {status}");
    }
}
