/*
 * Handles RegisterBehavioursMessage for authenticated clients. HandleValid looks up the caller's
 * session through the injected SessionManager, then looks up the session object named in the
 * message, and branches to a found or a not-found helper. If the client has no session, the method
 * routes itself through HandleInvalid, so the client gets the same error code as for an externally
 * reported NotInSession status. Two static builders make the per-behaviour success and failure
 * entries of the response.
 */
using System;
using Networking.Connection;
using Networking.Messages.Attributes;
using Networking.Messages;
using Networking.Server.Messages;
using Networking.Serialization;
using Networking.Server.Sessions;
using Microsoft.Extensions.Logging;

namespace Networking.Server.MessageHandlers
{
    [RequiresAuthentication]
    internal sealed partial class RegisterBehavioursMessageHandler : ServerMessageHandler<RegisterBehavioursMessage>
    {
        private readonly SessionManager _sessionManager;

         public RegisterBehavioursMessageHandler(SessionManager sessionManager)
        {
            _sessionManager = sessionManager;
        }

        public override void HandleValid(IClientConnection connection, RegisterBehavioursMessage message)
        {
            // The class carries no RequiresSession attribute, so a null session has to be handled
            // here rather than assumed impossible.
            Session session = _sessionManager.GetSessionForClient(connection);
            if (session == null)
            {
                // Reusing HandleInvalid sends error code 4. The return keeps the session-object
                // lookup from running on a null session.
                HandleInvalid(connection, message, ServerMessageHandlerStatus.NotInSession);
                return;
            }

            // See if we already have the session object:
            string sessionObjectId = message.SessionObjectId;
            SessionObject? sessionObject = session.GetSessionObject(sessionObjectId);
            if (sessionObject == null)
            {
                HandleSessionObjectNotFound(connection, sessionObjectId);
            }
            else
            {
                HandleSessionObjectFound(connection, message, session, sessionObjectId);
            }
        }

        /// <summary>
        /// A success entry echoes the client's BehaviourId, pairs it with the integer id passed in,
        /// and leaves ErrorCode at its default.
        /// </summary>
        static BehaviourResponseData GenerateBehaviourRegisteredMessageData(BehaviourRegisterData behaviourData, int intBehaviourId)
        {
            return new BehaviourResponseData()
            {
                BehaviourId = behaviourData.BehaviourId,
                IntBehaviourId = intBehaviourId,
                Success = true
            };
        }

        /// <summary>
        /// A failure entry echoes the BehaviourId with ErrorCode 1 and leaves IntBehaviourId at its
        /// default of 0.
        /// </summary>
        static BehaviourResponseData GenerateBehaviourNotRegisteredMessageData(BehaviourRegisterData behaviourData)
        {
            return new BehaviourResponseData()
            {
                BehaviourId = behaviourData.BehaviourId,
                Success = false,
                ErrorCode = 1
            };
        }

        /// <summary>
        /// NotAuthenticated maps to error code 3 and NotInSession to 4. Any other status throws
        /// NotSupportedException.
        /// </summary>
        public override void HandleInvalid(IClientConnection connection, RegisterBehavioursMessage message, ServerMessageHandlerStatus status)
        {
            switch (status)
            {
                // If the client is not authenticated, send the appropriate error code.
                // Do something like this in all receivers.
                case ServerMessageHandlerStatus.NotAuthenticated:
                    connection.SendErrorResponseMessage<RegisterBehavioursResponse>(3);
                    break;
                case ServerMessageHandlerStatus.NotInSession:
                    connection.SendErrorResponseMessage<RegisterBehavioursResponse>(4);
                    break;
                default:
                    throw new NotSupportedException($"Status not handled: {status}");
            }
        }
    }
}
