/*
 * Sends a client the current objects of its own session as two messages. The first is a
 * CreateSessionObjectResponse listing every object with its properties, current owner and whether
 * the requester holds authority. The second is a QuerySessionObjectsResponse with the ids of all
 * behaviours on those objects. If the requested id does not match the session the connection
 * belongs to, only a single SessionDoesNotExist failure is sent.
 */
using System.Diagnostics.CodeAnalysis;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Server.Sessions;
using System;
using System.Linq;

namespace Networking.Server.MessageHandlers
{
    [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
    [RequiresSession]
    internal sealed class QuerySessionObjectsMessageHandler : ServerMessageHandler<QuerySessionObjectsMessage>
    {
        private readonly ISessionManager _sessionManager;

        public QuerySessionObjectsMessageHandler(IMessageProcessor messageProcessor, ISessionManager sessionManager) : base(messageProcessor)
        {
            _sessionManager = sessionManager;
        }

        public override void HandleValid(IClientConnection connection, QuerySessionObjectsMessage message)
        {
            var session = _sessionManager.GetSessionById(message.SessionId);

            // Rejects unknown ids and also ids of a session other than the caller's, so a client
            // can only list objects of the session it is in.
            if(session == null || session != _sessionManager.GetSessionForClient(connection))
            {
                SendResponseMessage(connection, new QuerySessionObjectsResponse
                {
                    Success = false,
                    ErrorCode = (int) QuerySessionObjectsResponse.ErrorType.SessionDoesNotExist
                });
                return;
            }

            var clientId = session.SessionClients.GetClientIdFor(connection);

            // Gets a fresh GUID as its id. Authority is true only when the owner id equals the
            // caller's id by ordinal, case-sensitive comparison; for example "A" and "a" do not
            // match.
            SendResponseMessage(connection, new CreateSessionObjectResponse
            {
                Id = Guid.NewGuid().ToString(),
                Success = true,
                CreateSessionObjectsData = session.SessionObjects
                    .Select(kvp => kvp.Value)
                    .Select(serverSessionObject =>
                    {
                        return new CreateSessionObjectResponseData
                        {
                            SessionObject = new SessionObject(serverSessionObject.Id, serverSessionObject.Properties),
                            CurrentOwner = serverSessionObject.AuthorizedClientId,
                            Authority = serverSessionObject.AuthorizedClientId.Equals(clientId, StringComparison.Ordinal)
                        };
                    })
                    .ToArray()
            });


            // Sent after the object list. SelectMany flattens the behaviours of all objects, so
            // two objects with 2 and 3 behaviours give 5 ids.
            SendResponseMessage(connection, new QuerySessionObjectsResponse
            {
                Success = true,
                BehaviourIds = session.SessionObjects
                    .SelectMany(s => s.Value.SessionBehaviours.Select(b => b.Value.BehaviourId))
                    .ToArray()
            });
        }

        public override void HandleInvalid(IClientConnection connection, QuerySessionObjectsMessage message, ServerMessageHandlerStatus status)
        {
            if (status == ServerMessageHandlerStatus.NotInSession)
            {
                SendErrorResponseMessage<QuerySessionObjectsResponse>(connection, 1);
            }
            else
            {
                throw new NotSupportedException($"Status not handled: {status}");
            }
        }
    }
}
