/*
 * Turns SignalR hub connections into network connections: the hub filter adds and removes them,
 * the hub feeds in received bytes, and each is kept by connection id and offered to
 * NewConnectionProcessor through the client connection factory. Replies go back through the hub
 * context's proxy for that single client. Execute accepts nothing itself; it only reports
 * listening until its token is cancelled.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR;
using Networking.Connection;
using Networking.Connection.Events;
using Networking.Protocols.SignalR.Shared;
using Networking.Server.Abstractions.Listeners;

namespace Networking.Protocols.SignalR.Server;

/// <summary>
/// Listener fed by the hub: each hub connection becomes one network connection.
/// </summary>
public sealed class SignalRServerListener(IClientConnectionFactory clientConnectionFactory, IHubContext<NetworkingHub> hubContext)
    : IServerListener
{
    /// <summary>
    /// Written by filter callbacks and read by hub calls on different threads, hence concurrent.
    /// </summary>
    private readonly ConcurrentDictionary<string, NetworkConnection> _connections = new(StringComparer.Ordinal);

    public Action<IClientConnection>? NewConnectionProcessor { get; set; }
    public bool IsListening { get; private set; }

    public async Task Execute(CancellationToken cancellationToken)
    {
        IsListening = true;
        // The empty continuation absorbs the cancellation, so Execute ends normally and
        // IsListening is reset.
        await Task.Delay(Timeout.Infinite, cancellationToken).ContinueWith(_ => { }, TaskScheduler.Default);
        IsListening = false;
    }

    internal void AddConnection(HubCallerContext context)
    {
        var networkConnection = new NetworkConnection(context, hubContext.Clients.Client(context.ConnectionId));
        // A repeated connection id replaces the earlier entry instead of failing.
        _connections[context.ConnectionId] = networkConnection;
        // Without a processor the connection is still stored and gets data, but the factory is not
        // called.
        NewConnectionProcessor?.Invoke(clientConnectionFactory.Create(networkConnection));
    }

    internal void ReceiveMessage(string connectionId, byte[] data)
    {
        if (_connections.TryGetValue(connectionId, out var networkConnection))
        {
            networkConnection.ReceiveMessage(data);
        }
    }

    internal void RemoveConnection(string connectionId)
    {
        if (_connections.TryRemove(connectionId, out var networkConnection))
        {
            networkConnection.Disconnect();
        }
    }

    public void Dispose()
    {
        IsListening = false;
    }

    private sealed class NetworkConnection(HubCallerContext context, ISingleClientProxy client) : INetworkConnection
    {
        private readonly object _gate = new();
        // Sends are chained so the client gets them in the order they were made.
        private Task _sending = Task.CompletedTask;

        public string Endpoint { get; } = context.GetHttpContext() is { } http
            ? $"{http.Connection.RemoteIpAddress}:{http.Connection.RemotePort}"
            : context.ConnectionId;

        public bool Connected { get; private set; } = true;

        public event EventHandler<MessageReceivedEventArgs>? OnMessageReceived;
        public event EventHandler<ConnectionErrorEventArgs>? OnError;
        public event EventHandler? OnConnected;
        public event EventHandler? OnDisconnected;
        public event EventHandler? OnReconnecting;
        public event EventHandler? OnReconnected;

        public void Connect(Uri uri)
        {
            throw new NotSupportedException();
        }

        public void Send(ArraySegment<byte> data)
        {
            // Copies the segment into a new array, so the caller may reuse its buffer once Send
            // returns.
            var message = new Message { Data = [.. data] };
            lock (_gate)
            {
                // Each send starts after the previous one completes, whether that one succeeded or
                // failed; the lock keeps two callers from chaining onto the same task.
                _sending = _sending.ContinueWith(_ => client.SendAsync(Constants.ClientMethodName, message), TaskScheduler.Default).Unwrap();
            }
        }

        public void Close()
        {
            context.Abort();
        }

        internal void ReceiveMessage(byte[] data)
        {
            OnMessageReceived?.Invoke(this, new MessageReceivedEventArgs(data));
        }

        internal void Disconnect()
        {
            Connected = false;
            OnDisconnected?.Invoke(this, EventArgs.Empty);
        }
    }
}
