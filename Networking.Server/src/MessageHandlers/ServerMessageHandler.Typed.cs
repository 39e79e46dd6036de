/*
 * Typed adapter over the untyped handler base. The receive overload without a status casts the
 * message to TMessage and calls HandleValid, and the overload with a status calls HandleInvalid.
 * Concrete handlers therefore only deal with their own message type.
 */
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Senders;


namespace Networking.Server.MessageHandlers;

public abstract class ServerMessageHandler<TMessage> : ServerMessageHandler
	where TMessage : IMessage
{
	protected ServerMessageHandler(IMessageProcessor messageProcessor) : base(messageProcessor)
	{
	}

	public override void OnReceive(IClientConnection connection, IMessage message)
	{
		// An explicit cast, so a message of another type routed here throws InvalidCastException.
		HandleValid(connection, (TMessage)message);
	}
	
	public abstract void HandleValid(IClientConnection connection, TMessage message);

	public override void OnReceive(IClientConnection connection, IMessage message, ServerMessageHandlerStatus status)
	{
		HandleInvalid(connection, (TMessage)message, status);
	}

	public abstract void HandleInvalid(IClientConnection connection, TMessage message, ServerMessageHandlerStatus status);
}
