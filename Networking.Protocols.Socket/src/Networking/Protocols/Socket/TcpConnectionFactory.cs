/*
 * Builds TcpConnection instances, either unconnected for a later Connect or around an already
 * accepted socket. Each one is wired the same way: first a CustomMessageProcessor that consumes
 * keep-alive messages, then the configureConnection callback given at construction. The
 * dependency-injection registration uses that callback to set Dispatcher.
 */
using System.Net.Sockets;
using Microsoft.Extensions.Logging;
using Networking.Connection;
using Networking.Protocols.Socket.Messages;
using Networking.Protocols.Socket.Protocol;
using Networking.Serialization;

namespace Networking.Protocols.Socket;

public class TcpConnectionFactory(
    KeepAliveServiceFactory keepAliveServiceFactory,
    IMessageSerializationProvider messageSerializationProvider,
    ILoggerFactory loggerFactory,
    Action<TcpConnection> configureConnection
) : INetworkConnectionFactory
{
    public INetworkConnection Create()
    {
        var instance = new TcpConnection(
            keepAliveServiceFactory,
            loggerFactory.CreateLogger<TcpConnection>()
        );
        Process(instance);
        return instance;
    }

    public INetworkConnection Create(System.Net.Sockets.Socket socket)
    {
        var instance = new TcpConnection(
            keepAliveServiceFactory,
            socket,
            loggerFactory.CreateLogger<TcpConnection>()
        );
        Process(instance);
        return instance;
    }

    private void Process(TcpConnection tcpConnection)
    {
        // Payloads whose type resolves to KeepAliveMessage are deserialized and handed to
        // OnKeepAlive. Returning true keeps them from reaching OnMessageReceived, while any other
        // or unrecognized payload returns false.
        tcpConnection.CustomMessageProcessor = (sender, data) => {
            if (
                messageSerializationProvider.TryGetMessageType(
                    data,
                    out var messageType
                ) &&
                messageType == typeof(KeepAliveMessage)
            ) {
                var keepAliveMessage = (KeepAliveMessage)messageSerializationProvider.GetMessage(data);

                sender.OnKeepAlive(keepAliveMessage);

                return true;
            }

            return false;
        };

        configureConnection(tcpConnection);
    }
}
