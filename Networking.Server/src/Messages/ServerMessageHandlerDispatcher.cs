/*
 * Routes incoming client messages to server handlers, first deciding whether a handler may run for
 * the sending connection. At construction it caches each handler type's custom attributes, keyed
 * by attribute type. For each message it checks that cache for RequiresSessionAttribute and asks
 * the session manager for the connection's session. Handlers without the attribute, and callers
 * already in a session, take the normal receive path; otherwise the handler receives a
 * NotInSession status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Networking.Connection;
using Networking.MessageHandlers;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Serialization;
using Networking.Server.MessageHandlers;
using Networking.Server.Sessions;

namespace Networking.Server.Messages
{
    public class ServerMessageHandlerDispatcher : MessageHandlerDispatcher<ServerMessageHandler>
    {
        private readonly Dictionary<Type, Dictionary<Type, Attribute>> _messageHandlerAttributesMap;
        private readonly ISessionManager _sessionManager;
        protected override Type GenericTypeDefinition => typeof(ServerMessageHandler<>);

        public ServerMessageHandlerDispatcher(IServiceProvider serviceProvider,
            IEnumerable<IMessageHandler> messageHandlers,
            IMessageTypeProvider messageTypeProvider,
            ISessionManager sessionManager,
            ILoggerFactory loggerFactory,
            MessageHandlerDispatcherOptions messageHandlerDispatcherOptions)
            : base(serviceProvider, messageHandlers, messageTypeProvider, loggerFactory,
                messageHandlerDispatcherOptions)
        {
            _sessionManager = sessionManager;

            // Built once so reflection is not repeated for every message. ToDictionary throws if
            // two handlers share a type, or if a type carries two attributes of the same type.
            _messageHandlerAttributesMap = messageHandlers.OfType<ServerMessageHandler>()
                .Select(h => new
                {
                    Type = h.GetType(),
                    Attributes = h.GetType().GetCustomAttributes()
                }).ToDictionary(
                    e => e.Type,
                    e => e.Attributes.ToDictionary(
                        a => a.GetType(),
                        a => a));
        }

        protected override void HandleMessage(IClientConnection clientConnection,
            ServerMessageHandler messageHandler,
            IMessage message)
        {
            // The indexer throws KeyNotFoundException for a handler type that was not cached at
            // construction.
            var hasRequiresSessionAttribute =
                _messageHandlerAttributesMap[messageHandler.GetType()]
                    .ContainsKey(typeof(RequiresSessionAttribute));

            var session = _sessionManager.GetSessionForClient(clientConnection);

            if (!hasRequiresSessionAttribute || session != null)
            {
                messageHandler.OnReceive(clientConnection, message);
            }
            else
            {
                messageHandler.OnReceive(clientConnection, message, ServerMessageHandlerStatus.NotInSession);
            }
        }
    }
}
