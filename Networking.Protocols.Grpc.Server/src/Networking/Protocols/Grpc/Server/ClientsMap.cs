/*
 * Tracks each connected gRPC client by its id and wraps it as an INetworkConnection for the server
 * layer. A client joins when its subscription stream opens. TryToJoin builds a NetworkConnection,
 * stores it with the channel and hands it to the listener, which turns it into a client
 * connection. Incoming data reaches the wrapper through ReceiveMessage, and its Send goes back out
 * through NetworkChannel.SendToClient. TryToRemove drops the entry and raises the wrapper's
 * disconnected event.
 */
using Networking.Connection;
using Networking.Connection.Events;
using Networking.Protocols.Grpc.Shared;
using Networking.Protocols.Socket.Server;
using ProtoBuf.Grpc;
using System.Collections.Concurrent;

namespace Networking.Protocols.Grpc.Server;

internal sealed class ClientsMap
{
    private readonly GrpcServerListener _grpcServerListener;

    /// <summary>
    /// Keyed by client id with ordinal comparison, so ids that differ only in case are separate
    /// clients.
    /// </summary>
    private readonly ConcurrentDictionary<string, (NetworkChannel, NetworkConnection)> _clients = new(StringComparer.Ordinal);

    public ClientsMap(GrpcServerListener grpcServerListener)
    {
        _grpcServerListener = grpcServerListener;
    }

    public bool Contains(string clientId)
    {
        return _clients.ContainsKey(clientId);
    }

    /// <summary>
    /// Returns null when the id has not joined yet or has already been removed.
    /// </summary>
    public NetworkConnection? Get(string clientId)
    {
        if (_clients.TryGetValue(clientId, out var item))
        {
            return item.Item2;
        }
        return null;
    }

    public bool TryToJoin(string clientId, CallContext callContext, NetworkChannel networkChannel)
    {
        var networkConnection = new NetworkConnection(clientId, networkChannel, callContext);
        // TryAdd fails for a duplicate id. The new wrapper is then discarded and the listener
        // never sees it, so only the first join for each id is announced.
        var result = _clients.TryAdd(clientId, (networkChannel, networkConnection));
        if (result)
        {
            _grpcServerListener.AddConnection(networkConnection);
        }
        return result;
    }

    public bool TryToRemove(string clientId)
    {
        // The lookup result is not checked. For an unknown id, item is the default tuple, and its
        // null connection is used only when TryRemove succeeds.
        _clients.TryGetValue(clientId, out var item);
        var networkConnection = item.Item2;
        var result = _clients.TryRemove(clientId, out _);
        if (result)
        {
            networkConnection.Disconnect();
        }
        return result;
    }

    public sealed class NetworkConnection(string clientId, NetworkChannel networkChannel, CallContext callContext) : INetworkConnection
    {
        private readonly string _clientId = clientId;
        private readonly NetworkChannel _networkChannel = networkChannel;
        private readonly CallContext _callContext = callContext;

        /// <summary>
        /// Captured once from the call's peer string at construction.
        /// </summary>
        public string? Endpoint { get; } = callContext.ServerCallContext.Peer;

        /// <summary>
        /// Always reports connected. A lost connection is signalled only through OnDisconnected.
        /// </summary>
        public bool Connected => true;

        /// <summary>
        /// Each event starts with an empty handler, so the null-conditional invokes below always
        /// find a delegate to call.
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs>? OnMessageReceived = (sender, e) => { };
        public event EventHandler<ConnectionErrorEventArgs>? OnError = (sender, e) => { };
        public event EventHandler? OnConnected = (sender, e) => { };
        public event EventHandler? OnDisconnected = (sender, e) => { };
        public event EventHandler? OnReconnecting = (sender, e) => { };
        public event EventHandler? OnReconnected = (sender, e) => { };

        public void Connect(Uri uri)
        {
            throw new NotSupportedException();
        }

        internal void ReceiveMessage(byte[] data)
        {
            OnMessageReceived?.Invoke(this, new MessageReceivedEventArgs(data));
        }

        public void Send(ArraySegment<byte> data)
        {
            // Copies the segment into a new array and publishes it under this client's id.
            // Delivery to the client's stream happens in NetworkChannel's handler.
            _networkChannel.SendToClient(_clientId, _callContext, new Networking.Protocols.Grpc.Shared.Message { Data = [.. data] });
        }

        public void Disconnect()
        {
            // Only raises the event. NetworkChannel ends the gRPC stream itself when the call is
            // cancelled.
            OnDisconnected?.Invoke(this, EventArgs.Empty);
        }

        public void Close()
        {
        }
    }
}
