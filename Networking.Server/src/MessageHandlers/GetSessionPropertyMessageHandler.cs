/*
 * Declares the server handler for GetSessionPropertyMessage, marked with RequiresSession and
 * RequiresAuthentication; its HandleInvalid turns a failed-check status into a
 * GetSessionPropertyResponse carrying a numeric error code.
 */
using System;
using Networking.Connection;
using Networking.Messages;
using Networking.Server.Messages;
using Networking.Messages.Attributes;
using Networking.Server.Sessions;

namespace Networking.Server.MessageHandlers
{
    [RequiresSession]
    [RequiresAuthentication]
    internal sealed class GetSessionPropertyMessageHandler : ServerMessageHandler<GetSessionPropertyMessage>
    {
        private readonly SessionManager _sessionManager;

        public GetSessionPropertyMessageHandler(SessionManager sessionManager)
        {
            _sessionManager = sessionManager;
        }

        /// <summary>
        /// NotAuthenticated maps to error code 2 and NotInSession to 3. Any other status throws
        /// NotSupportedException, so a new status value that can reach this handler needs its own
        /// case here.
        /// </summary>
        public override void HandleInvalid(IClientConnection connection, GetSessionPropertyMessage message, ServerMessageHandlerStatus status)
        {
            switch (status)
            {
                // If the client is not authenticated, send the appropriate error code.
                // Do something like this in all receivers.
                case ServerMessageHandlerStatus.NotAuthenticated:
                    connection.SendErrorResponseMessage<GetSessionPropertyResponse>(2);
                    break;
                case ServerMessageHandlerStatus.NotInSession:
                    connection.SendErrorResponseMessage<GetSessionPropertyResponse>(3);
                    break;
                default:
                    throw new NotSupportedException($"Status not handled: {status}");
            }
        }
    }
}
