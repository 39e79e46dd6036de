/*
 * Relays the message bytes embedded in a ServerForwardMessage to clients in the sender's session,
 * then confirms to the sender. The bytes are deserialized first. If the inner message is itself a
 * ServerForwardMessage, its target and excluded client ids are read through the server serializer,
 * and it may be handed to the session's persistence. It is then routed to the targets, to everyone
 * except the excluded clients, or to all clients. Any other inner message type goes to all
 * clients.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Networking.Connection;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Serialization;
using Networking.Server.Abstractions.Serialization;
using Networking.Server.Messages;
using Networking.Server.Sessions;
using Networking.Messages;


namespace Networking.Server.MessageHandlers;

[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
[RequiresSession]
sealed class ServerForwardMessageHandler : ServerMessageHandler<ServerForwardMessage>
{
	private readonly ISessionManager _sessionManager;
	private readonly IMessageSerializationProvider _messageSerializationProvider;
	private readonly IServerMessageSerializationProvider _serverMessageSerializationProvider;

	public ServerForwardMessageHandler(ISessionManager sessionManager, IMessageProcessor messageProcessor, IMessageSerializationProvider messageSerializationProvider, IServerMessageSerializationProvider serverMessageSerializationProvider) : base(messageProcessor)
	{
		_sessionManager = sessionManager;
		_messageSerializationProvider = messageSerializationProvider;
		_serverMessageSerializationProvider = serverMessageSerializationProvider;
	}

	public override void HandleValid(IClientConnection connection, ServerForwardMessage message)
	{
		var session = _sessionManager.GetSessionForClient(connection);
		var forwardMessage = _messageSerializationProvider.GetMessage(message.MessageBytes);
		if (forwardMessage is ServerForwardMessage forwardedServerMessage)
		{
			var serverForwardMessage = _serverMessageSerializationProvider.ReadMessage(message.MessageBytes);
			var targetClientIds = serverForwardMessage.GetTargetClientIds();
			var excludedClientIds = serverForwardMessage.GetExcludedClientIds();
			// Persistence is keyed by the outer message's behaviour id and the inner message's
			// type. It runs before sending, whether or not any connection ends up receiving the
			// message.
			if (forwardedServerMessage.GetAttributes().Any(t => t == typeof(RequiresPersistenceAttribute)))
			{
				var messageType = _messageSerializationProvider.GetMessageType(message.MessageBytes);
				session.ManagePersistence(message.GetBehaviourId(), messageType, message.MessageBytes, targetClientIds, excludedClientIds);
			}
			// Targets take precedence: when both lists are non-empty, the exclusions are ignored.
			if (targetClientIds.Any())
			{
				var targetClientConnections = session.SessionClients.GetClientConnections(targetClientIds);
				session.SendMessageTo(forwardMessage, targetClientConnections);
			}
			else if (excludedClientIds.Any())
			{
				var targetClientConnections = session.SessionClients.GetClientConnectionsExcept(excludedClientIds);
				// If excluding leaves no connection, nothing is sent, yet the sender still gets a
				// success response.
				if (targetClientConnections.Any())
				{
					session.SendMessageTo(forwardMessage, targetClientConnections);
				}
			}
			else
			{
				session.SendMessageToAll(forwardMessage);
			}
		}
		else
		{
			session.SendMessageToAll(forwardMessage);
		}

		// The sender gets Success true after whichever branch ran. The response carries no Id.
		SendResponseMessage(connection, new ForwardMessageResponse { Success = true });
	}

	public override void HandleInvalid(IClientConnection connection, ServerForwardMessage message, ServerMessageHandlerStatus status)
	{
		if (status == ServerMessageHandlerStatus.NotInSession)
		{
			// The error response sets only Success and ErrorCode.
			SendErrorResponseMessage<ForwardMessageResponse>(connection, (int)ForwardMessageResponse.ErrorType.NotInSession);
		}
		else
		{
			throw new NotSupportedException($"Status not handled: {status}");
		}
	}
}
