/*
 * Sends a message of any IMessage type over a given client connection.
 */
using Networking.Connection;
using Networking.Serialization;

namespace Networking.Messages.Senders
{
    public interface IMessageProcessor
    {
        void SendMessage<TMessage>(IClientConnection clientConnection, TMessage message) where TMessage : IMessage;
    }
}
