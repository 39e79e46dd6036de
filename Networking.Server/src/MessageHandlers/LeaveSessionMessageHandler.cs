/*
 * Handles a client's request to leave a session. It looks the session up by the id in the message,
 * removes the connection, and records the time spent in the session with analytics when the
 * removal took place. It then asks the session manager to check the session for cleanup and
 * replies with success and the client's id. An unknown session id gets a failure response with
 * SessionDoesNotExist. Because of RequiresSession, the dispatcher sends callers that are in no
 * session to HandleInvalid, which answers NotInSession.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Server.Analytics;
using Networking.Server.Sessions;

namespace Networking.Server.MessageHandlers
{
    [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
    [RequiresSession]
    internal sealed class LeaveSessionMessageHandler : ServerMessageHandler<LeaveSessionMessage>
    {
        private readonly IAnalyticsService _analyticsService;
        private readonly ILogger _logger;
        private readonly ISessionManager _sessionManager;

        public LeaveSessionMessageHandler(IAnalyticsService analyticsService,
            ILogger<LeaveSessionMessageHandler> logger,
            IMessageProcessor messageProcessor,
            ISessionManager sessionManager) : base(messageProcessor)
        {
            _analyticsService = analyticsService;
            _sessionManager = sessionManager;
            _logger = logger;
        }

        public override void HandleValid(IClientConnection connection, LeaveSessionMessage message)
        {
            var session = _sessionManager.GetSessionById(message.SessionId);

            LeaveSessionResponse leaveSessionResponse;

            if (session != null)
            {
                // The id is read before the removal below, so the response can carry the id the
                // client had in this session.
                var clientId = session.SessionClients.GetClientIdFor(connection);

                // Analytics are recorded only when RemoveFromSession reports that it removed the
                // connection, and the duration comes from that call.
                if (session.RemoveFromSession(connection, out var duration))
                {
                    _analyticsService.LeaveSession(session.SessionId, duration);
                }

                // Runs whether or not a removal happened, so the manager sees the session after
                // its client count may have dropped.
                _sessionManager.CheckCleanupSession(session);

                leaveSessionResponse = new LeaveSessionResponse
                {
                    Success = true,
                    ClientId = clientId
                };

                _logger.LogDebug("Client left Session: [ConnectionEndpoint = {ConnectionEndpoint}] [SessionId = {SessionId}] [ClientsCount {ClientsCount}]",
                    connection.Connection.Endpoint, session.SessionId, session.ClientsCount);
            }
            else
            {
                _logger.LogWarning("The client has tried to leave a non-existing session: [ConnectionEndpoint = {ConnectionEndpoint}] [SessionId = {SessionId}]",
                    connection.Connection.Endpoint, message.SessionId);

                leaveSessionResponse = new LeaveSessionResponse
                {
                    Success = false,
                    ErrorCode = (int)LeaveSessionResponse.ErrorType.SessionDoesNotExist
                };
            }

            SendResponseMessage(connection, leaveSessionResponse);
        }

        public override void HandleInvalid(IClientConnection connection, LeaveSessionMessage message, ServerMessageHandlerStatus status)
        {
            if(status == ServerMessageHandlerStatus.NotInSession)
            {
                SendErrorResponseMessage<LeaveSessionResponse>(connection, (int) LeaveSessionResponse.ErrorType.NotInSession);
            }
            else
            {
                // Any other status has no matching response for this message and surfaces as an
                // exception.
                throw new NotSupportedException($"Status not handled: {status}");
            }
        }
    }
}
