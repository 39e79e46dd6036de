/*
 * Declares the server handler for SetSessionPropertyMessage, marked as requiring a session and
 * authentication; its HandleInvalid converts a failed-check status into a
 * SetSessionPropertyResponse error code.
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
    internal sealed class SetSessionPropertyMessageHandler : ServerMessageHandler<SetSessionPropertyMessage>
    {
        private readonly SessionManager _sessionManager;

        public SetSessionPropertyMessageHandler(SessionManager sessionManager)
        {
            _sessionManager = sessionManager;
        }

        /// <summary>
        /// NotAuthenticated maps to error code 1 and NotInSession to 2. These codes differ from the
        /// other handlers' codes for the same statuses, and any other status throws
        /// NotSupportedException.
        /// </summary>
        public override void HandleInvalid(IClientConnection connection, SetSessionPropertyMessage message, ServerMessageHandlerStatus status)
        {
            switch (status)
            {
                // If the client is not authenticated, send the appropriate error code.
                // Do something like this in all receivers.
                case ServerMessageHandlerStatus.NotAuthenticated:
                    connection.SendErrorResponseMessage<SetSessionPropertyResponse>(1);
                    break;
                case ServerMessageHandlerStatus.NotInSession:
                    connection.SendErrorResponseMessage<SetSessionPropertyResponse>(2);
                    break;
                default:
                    throw new NotSupportedException($"Status not handled: {status}");
            }
        }
    }
}
