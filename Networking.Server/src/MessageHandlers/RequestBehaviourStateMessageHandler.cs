/*
 * Defines the handler for RequestBehaviourStateMessage, restricted by attributes to authenticated
 * clients in a session. Two static builders shape per-behaviour response entries: one reports a
 * missing behaviour, the other returns a behaviour's saved messages as raw byte parameters.
 * HandleInvalid maps failed-check statuses to error codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Server.Messages;
using Networking.Server.Sessions;
using Microsoft.Extensions.Logging;

namespace Networking.Server.MessageHandlers
{
    [RequiresSession]
    [RequiresAuthentication]
    internal sealed class RequestBehaviourStateMessageHandler : ServerMessageHandler<RequestBehaviourStateMessage>
    {
        private readonly SessionManager _sessionManager;

        public RequestBehaviourStateMessageHandler(SessionManager sessionManager)
        {
            _sessionManager = sessionManager;
        }

        /// <summary>
        /// The entry carries Success false, ErrorCode 1 and the requested id, so the client can
        /// tell which behaviour was not found.
        /// </summary>
        static BehaviourStateResponseData GenerateBehaviourNotFoundMessageData(string behaviourId)
        {
            return new BehaviourStateResponseData()
            {
                Success = false,
                ErrorCode = 1,
                BehaviourId = behaviourId
            };
        }

        /// <summary>
        /// A null SavedMessages produces an empty list, never null. Otherwise SelectMany flattens
        /// every entry's Value collection and wraps each item's MessageBytes in a
        /// MessageParam&lt;byte[]&gt;. For example, entries holding 2 and 1 saved messages yield 3
        /// params. OfType&lt;MessageParam&gt; only upcasts, so that ToList builds the base-typed
        /// list the property expects.
        /// </summary>
        static BehaviourStateResponseData GenerateBehaviourStateObtainedMessageData(string behaviourId, SessionBehaviour sessionBehaviour)
        {
            return new BehaviourStateResponseData()
            {
                Success = true,
                BehaviourId = behaviourId,
                Messages = sessionBehaviour.SavedMessages is null ? new List<MessageParam>() : sessionBehaviour.SavedMessages
                    .SelectMany(sm => sm.Value)
                    .Select(sm => new MessageParam<byte[]>() { Value = sm.MessageBytes })
                    .OfType<MessageParam>()
                    .ToList()
            };
        }

        /// <summary>
        /// NotAuthenticated maps to error code 3 and NotInSession to 4. Any other status throws
        /// NotSupportedException.
        /// </summary>
        public override void HandleInvalid(IClientConnection connection, RequestBehaviourStateMessage message, ServerMessageHandlerStatus status)
        {
            switch (status)
            {
                // If the client is not authenticated, send the appropriate error code.
                // Do something like this in all receivers.
                case ServerMessageHandlerStatus.NotAuthenticated:
                    connection.SendErrorResponseMessage<RequestBehaviourStateResponse>(3);
                    break;
                case ServerMessageHandlerStatus.NotInSession:
                    connection.SendErrorResponseMessage<RequestBehaviourStateResponse>(4);
                    break;
                default:
                    throw new NotSupportedException($"Status not handled: {status}");
            }
        }
    }
}
