/*
 * Serializes a message with the serialization provider and writes the bytes to the client's
 * connection, skipping the write when it is not connected. The byte-level overload is virtual, so
 * a subclass can change how the bytes are sent while reusing serialization.
 */
using Networking.Connection;
using Networking.Serialization;

namespace Networking.Messages.Senders;

public class DefaultMessageProcessor : IMessageProcessor
{
    private readonly IMessageSerializationProvider _messageSerializationProvider;

    public DefaultMessageProcessor(IMessageSerializationProvider messageSerializationProvider)
    {
        _messageSerializationProvider = messageSerializationProvider;
    }

    public void SendMessage<TMessage>(IClientConnection clientConnection, TMessage message) where TMessage : IMessage
    {
        // Serialization runs before the connection check, so it happens even for a message that is
        // then dropped.
        var messageBytes = _messageSerializationProvider.GetBytes(message);
        SendMessage(clientConnection, message, messageBytes);
    }

    protected virtual void SendMessage<TMessage>(IClientConnection clientConnection, TMessage message,
        ArraySegment<byte> messageBytes) where TMessage : IMessage
    {
        // Sending while disconnected is silently dropped; the request senders check the connection
        // before they send.
        if (!clientConnection.Connection.Connected)
        {
            return;
        }

        clientConnection.Connection.Send(messageBytes);
    }
}
