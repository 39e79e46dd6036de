/*
 * Receives a message together with the client connection it is associated with.
 */
using Networking.Connection;
using Networking.Messages;

namespace Networking.MessageHandlers
{
    public interface IMessageHandler
    {
        void OnReceive(IClientConnection connection, IMessage message);
    }
}
