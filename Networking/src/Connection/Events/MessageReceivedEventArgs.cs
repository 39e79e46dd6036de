/*
 * Carries the raw bytes of one received message for a connection's OnMessageReceived event.
 */
using System.Diagnostics.CodeAnalysis;

namespace Networking.Connection.Events
{
    [ExcludeFromCodeCoverage]
    public class MessageReceivedEventArgs : EventArgs
    {
        public byte[] Message { get; }

        public MessageReceivedEventArgs(byte[] message)
        {
            Message = message;
        }
    }
}
