/*
 * Hosts the server listener as a background service and keeps track of connected clients. The
 * constructor installs a callback on the listener that records each new client in a map keyed by
 * its network connection and in a list, hooks its message, error and disconnect events, and sends
 * it a successful ConnectionReadyResponse. Received messages are deserialized and passed with
 * their client to the message handler dispatcher. An error or a disconnect unhooks the events,
 * closes the client, removes it from all sessions and drops it from both collections. When the
 * listener's Execute finishes, or on disposal, the remaining clients are disposed.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Networking.Connection;
using Networking.Connection.Events;
using Networking.Messages;
using Networking.Messages.Senders;
using Networking.Serialization;
using Networking.Server.Abstractions.Listeners;
using Networking.Server.Messages;
using Networking.Server.Sessions;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Networking.Server;

internal sealed class ServerBackgroundService : BackgroundService, IAsyncDisposable, IServerConnectedClientsProvider, IClientConnectionProvider
{
    private readonly ISessionManager _sessionManager;
    private readonly ServerMessageHandlerDispatcher _serverMessageHandlerDispatcher;
    private readonly IServerListener _serverListener;
    private readonly IMessageSerializationProvider _messageSerializationProvider;
    private readonly ILogger<ServerBackgroundService> _logger;

    /// <summary>
    /// The list is locked on itself when clients are added or removed; the map is a concurrent
    /// dictionary, so event handlers can look up clients without a lock.
    /// </summary>
    private readonly List<IClientConnection> _clientConnections = [];
    private readonly IDictionary<INetworkConnection, IClientConnection> _networkConnectionMap = new ConcurrentDictionary<INetworkConnection, IClientConnection>();

    public int ConnectedCount => _clientConnections.Count;
    public bool IsListening => _serverListener.IsListening;

    public ServerBackgroundService(
        ISessionManager sessionManager,
        ServerMessageHandlerDispatcher serverMessageHandlerDispatcher,
        IServerListener serverListener,
        IMessageSerializationProvider messageSerializationProvider,
        IMessageProcessor messageProcessor,
        ILogger<ServerBackgroundService> logger)
    {
        _sessionManager = sessionManager;
        _serverMessageHandlerDispatcher = serverMessageHandlerDispatcher;
        _serverListener = serverListener;
        _messageSerializationProvider = messageSerializationProvider;
        _logger = logger;

        // The map entry is written before the events are hooked, so a handler that fires right
        // away can already resolve the client.
        _serverListener.NewConnectionProcessor = (clientConnection) =>
        {
            _networkConnectionMap[clientConnection.Connection] = clientConnection;
            clientConnection.Connection.OnMessageReceived += Connection_OnMessageReceived;
            clientConnection.Connection.OnError += Connection_OnError;
            clientConnection.Connection.OnDisconnected += Connection_OnDisconnected;
            lock (_clientConnections)
            {
                _clientConnections.Add(clientConnection);
            }

            logger.LogInformation("Client added: {ConnectionEndpoint}", clientConnection.Connection.Endpoint);

            messageProcessor.SendMessage(clientConnection, new ConnectionReadyResponse() { ErrorCode = 0, Success = true });
        };
    }

    /// <summary>
    /// Returns null for an unknown connection, for example one already unregistered, and the error
    /// and disconnect handlers then skip unregistering.
    /// </summary>
    public IClientConnection Get(INetworkConnection networkConnection)
    {
        _networkConnectionMap.TryGetValue(networkConnection, out var clientConnection);
        return clientConnection;
    }

    private void Connection_OnDisconnected(object? sender, EventArgs e)
    {
        _logger.LogInformation("Client disconnected: {ConnectionEndpoint}", (sender as INetworkConnection)!.Endpoint);
        var clientConnection = Get((sender as INetworkConnection)!);
        if (clientConnection != null)
            UnRegisterClientConnection(clientConnection);
    }

    private void Connection_OnError(object? sender, ConnectionErrorEventArgs e)
    {
        _logger.LogWarning(e.Exception, "Connection error: {ConnectionEndpoint}", (sender as INetworkConnection)!.Endpoint);
        var clientConnection = Get((sender as INetworkConnection)!);
        if (clientConnection != null)
            UnRegisterClientConnection(clientConnection);
    }

    private void Connection_OnMessageReceived(object? sender, MessageReceivedEventArgs e)
    {
        try
        {
            var message = _messageSerializationProvider.GetMessage(e.Message);
            // Unlike Get, the indexer throws for a connection that is no longer mapped; that
            // exception, like deserialization or handler failures, is caught and logged below.
            _serverMessageHandlerDispatcher.OnReceive(_networkConnectionMap[(sender as INetworkConnection)!], message);
        }
        catch (Exception ex)
        {
            _logger.LogCritical(ex, "Unhandled exception");
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await _serverListener.Execute(stoppingToken);

        // A copy is iterated, so the loop stays valid even if the list changes while clients are
        // being disposed.
        foreach (var client in _clientConnections.ToArray())
        {
            client.Dispose();
        }
    }

    private void UnRegisterClientConnection(IClientConnection connection)
    {
        _logger.LogInformation("Unregister Client Connection: {ConnectionEndpoint}", connection.Connection.Endpoint);
        // If an error and a disconnect both reach this point for one client, the second pass finds
        // it already gone from the list, so "Client removed" is logged only once.
        lock (connection)
        {
            connection.Connection.OnMessageReceived -= Connection_OnMessageReceived;
            connection.Connection.OnError -= Connection_OnError;
            connection.Connection.OnDisconnected -= Connection_OnDisconnected;
            _networkConnectionMap.Remove(connection.Connection);
            connection.Close();

            // Runs after Close, so the session manager drops a client that can no longer receive.
            _sessionManager.RemoveFromAllSessions(connection);

            bool removed;
            lock (_clientConnections)
            {
                removed = _clientConnections.Remove(connection);
            }
            if (removed)
            {
                _logger.LogInformation("Client removed: {ConnectionEndpoint}", connection.Connection.Endpoint);
            }
        }
    }

    public override void Dispose()
    {
        // Disposes a snapshot of the clients in parallel; a failure for one client is logged and
        // does not stop the others.
        Parallel.ForEach(_clientConnections.ToArray(), (connection) =>
        {
            try
            {
                connection.Dispose();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Exception disposing connection: {ConnectionEndpoint}", connection?.Connection?.Endpoint);
            }
        });

        base.Dispose();
        GC.SuppressFinalize(this);
    }

    public async ValueTask DisposeAsync()
    {
        // Runs the synchronous Dispose on the thread pool, then yields until the listener reports
        // that it has stopped listening.
        await Task.Run(Dispose);

        while (_serverListener.IsListening)
            await Task.Yield();

        GC.SuppressFinalize(this);
    }
}
