/*
 * Answers whether a session with a given id exists by looking the id up in the session manager.
 * HandleValid always replies with Success true, echoing the id and setting Exists from the lookup.
 * The class has no RequiresSession attribute, so the dispatcher shown never gives these messages a
 * NotInSession status.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Server.Sessions;

namespace Networking.Server.MessageHandlers
{
    [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
    internal sealed class QuerySessionMessageHandler : ServerMessageHandler<QuerySessionMessage>
    {
        private readonly ISessionManager _sessionManager;

        public QuerySessionMessageHandler(IMessageProcessor messageProcessor, ISessionManager sessionManager) : base(messageProcessor)
        {
            _sessionManager = sessionManager;
        }

        public override void HandleValid(IClientConnection connection, QuerySessionMessage message)
        {
            var session = _sessionManager.GetSessionById(message.SessionId);

            SendResponseMessage(connection, new QuerySessionResponse
            {
                Success = true,
                SessionId = message.SessionId,
                Exists = session != null
            });
        }

        public override void HandleInvalid(IClientConnection connection, QuerySessionMessage message, ServerMessageHandlerStatus status)
        {
            // Throws for every status, since this handler has no error response to send.
            throw new NotSupportedException($"Status not handled: {status}");
        }
    }
}
