/*
 * Transport contract: connect to a URI, send byte segments, close, and report messages, errors and
 * connection state changes through events. The Connect extension calls Connect and then awaits
 * OnConnected or OnError.
 */
using Networking.Connection.Events;

namespace Networking.Connection
{
    public interface INetworkConnection
    {
        string Endpoint { get; }
        bool Connected { get; }
        event EventHandler<MessageReceivedEventArgs> OnMessageReceived;
        event EventHandler<ConnectionErrorEventArgs> OnError;
        event EventHandler OnConnected;
        event EventHandler OnDisconnected;
        event EventHandler OnReconnecting;
        event EventHandler OnReconnected;
        void Connect(Uri uri);
        void Send(ArraySegment<byte> data);
        void Close();
    }
}
