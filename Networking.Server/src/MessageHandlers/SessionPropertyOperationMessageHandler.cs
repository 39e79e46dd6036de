/*
 * Applies a batch of property operations (query, set, delete) to the caller's session. It replies
 * with one result per operation, in request order, under the request's id. The same results are
 * then filtered down to successful sets and deletes and broadcast under a new GUID to the
 * session's other clients, so peers see only changes. The session is taken from the connection,
 * not from the message. Callers outside a session get a NotInSession response that carries the
 * request id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Server.Sessions;

namespace Networking.Server.MessageHandlers
{
    [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
    [RequiresSession]
    internal sealed class SessionPropertyOperationMessageHandler : ServerMessageHandler<SessionPropertyOperationMessage>
    {
        private readonly ISessionManager _sessionManager;

        public SessionPropertyOperationMessageHandler(IMessageProcessor messageProcessor, ISessionManager sessionManager) : base(messageProcessor)
        {
            _sessionManager = sessionManager;
        }

        public override void HandleValid(IClientConnection connection, SessionPropertyOperationMessage message)
        {
            var session = _sessionManager.GetSessionForClient(connection);

            // Not null-checked; this relies on the dispatcher's RequiresSession check having found
            // a session for this connection.
            var clientId = session.SessionClients.GetClientIdFor(connection);

            var responseData = new List<SessionPropertyOperationResponseData>();

            // The response holds a reference to responseData, which is filled in afterwards; the
            // response is sent only after the loop below has handled every operation.
            var response = new SessionPropertyOperationResponse
            {
                Success = true,
                Id = message.Id,
                SenderClientId = clientId,
                Data = responseData
            };

            // Operations run in order, so later entries see the effects of earlier ones: setting
            // "a" and then querying "a" returns the new value. An unknown operation throws
            // NotSupportedException, and then no response is sent at all.
            foreach (var data in message.Data)
            {
                responseData.Add(Handle(session, data));
            }

            // The sender gets its full result list before the other clients receive the
            // change-only broadcast.
            SendResponseMessage(connection, response);

            //send the successful changes to the other clients of the session
            SendToOthers(connection, session, clientId, responseData);
        }

        private static void SendToOthers(IClientConnection connection, ISession session, string clientId,
            List<SessionPropertyOperationResponseData> responseData)
        {
            var response = new SessionPropertyOperationResponse
            {
                Success = true,
                Id = Guid.NewGuid().ToString(),
                SenderClientId = clientId,
                Data = responseData
                    .Where(data => data.Success
                                   && (data.Operation == SessionPropertyOperation.SetValue
                                       || data.Operation == SessionPropertyOperation.Delete))
                    .ToArray()
            };

            // Nothing is broadcast when no change succeeded; for example, a batch of [query x,
            // delete missing y] yields no message to peers.
            if (response.Data.Any())
            {
                // Only the sender's own connection is excluded from the broadcast.
                session.SendMessageExcept(response, new List<IClientConnection> {connection});
            }
        }

        private static SessionPropertyOperationResponseData Handle(ISession session,
            SessionPropertyOperationData data)
        {
            return data.Operation switch
            {
                SessionPropertyOperation.Query => HandleQuery(session, data),
                SessionPropertyOperation.SetValue => HandleSetValue(session, data),
                SessionPropertyOperation.Delete => HandleDelete(session, data),
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// Reads without changing the session. A missing key yields a failure with KeyDoesNotExist
        /// and no value.
        /// </summary>
        private static SessionPropertyOperationResponseData HandleQuery(ISession session,
            SessionPropertyOperationData data)
        {
            //retrieve the property value
            if (session.Properties.TryGetValue(data.PropertyKey, out var value))
            {
                return new SessionPropertyOperationResponseData
                {
                    Success = true,
                    Operation = SessionPropertyOperation.Query,
                    PropertyKey = data.PropertyKey,
                    Value = (MessageParam)value
                };
            }

            return new SessionPropertyOperationResponseData
            {
                Success = false,
                ErrorCode = (int)SessionPropertyOperationResponseData.ErrorType.KeyDoesNotExist,
                Operation = SessionPropertyOperation.Query,
                PropertyKey = data.PropertyKey
            };
        }

        /// <summary>
        /// Always succeeds, adding the key or overwriting its value. The value is echoed back so
        /// the broadcast can carry it to the other clients.
        /// </summary>
        private static SessionPropertyOperationResponseData HandleSetValue(ISession session,
            SessionPropertyOperationData data)
        {
            //set the property value
            session.Properties[data.PropertyKey] = data.Value;

            return new SessionPropertyOperationResponseData
            {
                Success = true,
                Operation = SessionPropertyOperation.SetValue,
                PropertyKey = data.PropertyKey,
                Value = data.Value
            };
        }

        /// <summary>
        /// A missing key is reported as a KeyDoesNotExist failure, and failed deletes are left out
        /// of the broadcast to other clients.
        /// </summary>
        private static SessionPropertyOperationResponseData HandleDelete(ISession session,
            SessionPropertyOperationData data)
        {
            //delete the property value

            if (!session.Properties.ContainsKey(data.PropertyKey))
            {
                return new SessionPropertyOperationResponseData
                {
                    Success = false,
                    Operation = SessionPropertyOperation.Delete,
                    PropertyKey = data.PropertyKey,
                    ErrorCode = (int)SessionPropertyOperationResponseData.ErrorType.KeyDoesNotExist
                };
            }

            // The removed value is discarded; the result carries only the key.
            session.Properties.Remove(data.PropertyKey, out _);

            return new SessionPropertyOperationResponseData
            {
                Success = true,
                Operation = SessionPropertyOperation.Delete,
                PropertyKey = data.PropertyKey
            };
        }

        public override void HandleInvalid(IClientConnection connection, SessionPropertyOperationMessage message, ServerMessageHandlerStatus status)
        {
            // Echoes the request id so the client can match this failure to its request.
            if (status == ServerMessageHandlerStatus.NotInSession)
            {
                SendResponseMessage(connection, new SessionPropertyOperationResponse
                {
                    Success = false, ErrorCode = (int)SessionPropertyOperationResponse.ErrorType.NotInSession, Id = message.Id
                });
            }
            else
            {
                throw new NotSupportedException($"Status not handled: {status}");
            }
        }
    }
}
