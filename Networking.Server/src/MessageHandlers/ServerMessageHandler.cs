/*
 * Base for server-side message handlers. It keeps the message processor, declares a receive entry
 * point for valid messages and another that carries a handler status, and gives subclasses helpers
 * that send responses back through the processor.
 */
using Networking.Connection;
using Networking.Messages;
using Networking.MessageHandlers;
using Networking.Messages.Senders;


namespace Networking.Server.MessageHandlers
{
	public abstract class ServerMessageHandler : IMessageHandler
	{
		protected readonly IMessageProcessor _messageProcessor;

		protected ServerMessageHandler(IMessageProcessor messageProcessor)
		{
			_messageProcessor = messageProcessor;
		}

		public abstract void OnReceive(IClientConnection connection, IMessage message);
		public abstract void OnReceive(IClientConnection connection, IMessage message, ServerMessageHandlerStatus status);


		/// <summary>
		/// Sends the given response to that one connection through the shared processor.
		/// </summary>
		protected void SendResponseMessage<T>(IClientConnection clientConnection, T message) where T : MessageResponse
		{
			_messageProcessor.SendMessage(clientConnection, message);
		}

		/// <summary>
		/// Builds a fresh T with only Success false and ErrorCode set, which is why T needs a
		/// parameterless constructor. Fields such as Id stay at their defaults.
		/// </summary>
		protected void SendErrorResponseMessage<T>(IClientConnection connection, int errorCode) where T : MessageResponse, new()
		{
			_messageProcessor.SendMessage(connection, new T { Success = false, ErrorCode = errorCode });
		}
	}
}
