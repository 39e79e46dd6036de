/*
 * Messages enter handlers through the untyped OnReceive. The generic subclass casts each message
 * to TMessage and forwards it to its typed overload, so a non-null message of another type throws
 * InvalidCastException.
 */
using Networking.Connection;
using Networking.Messages;

namespace Networking.MessageHandlers;

public abstract class MessageHandler : IMessageHandler
{
    public abstract void OnReceive(IClientConnection connection, IMessage message);
}

public abstract class MessageHandler<TMessage> : MessageHandler where TMessage : IMessage
{
    public abstract void OnReceive(IClientConnection connection, TMessage message);

    public override void OnReceive(IClientConnection connection, IMessage message)
    {
        OnReceive(connection, (TMessage)message);
    }
}
