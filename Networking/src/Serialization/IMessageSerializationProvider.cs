/*
 * Serializes messages to bytes and back, and reads a message's type from raw bytes.
 */
using Networking.Messages;

namespace Networking.Serialization
{
    public interface IMessageSerializationProvider
    {
        ArraySegment<byte> GetBytes<TMessage>(TMessage message) where TMessage : IMessage;
        IMessage GetMessage(byte[] data);
        int GetMessageType(byte[] data);
        bool TryGetMessageType(byte[] data, out Type type);
    }
}
