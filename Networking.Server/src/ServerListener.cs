using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking.Serialization;
using Networking.Connection;
using Networking.Server.Sessions;
using Networking.Server.Abstractions.Listeners;
using Networking.Connection.Events;
using Networking.Server.Messages;
using Networking.Messages;

namespace Networking.Server
{
    /// <summary>
    /// Represents a listener for server connections.
    /// </summary>
    public class ServerListener : BackgroundService, IAsyncDisposable
    {
        /// <summary>
        /// Guarded by a lock on itself when connections are added or removed, but read without that lock by
        /// ConnectedClientCount, shutdown and Dispose.
        /// </summary>
        private readonly ICollection<IClientConnection> _clientConnections = new List<IClientConnection>();
        private readonly SessionManager _sessionManager;
        private readonly IServerListener _serverListener;
        private readonly ILogger<ServerListener> _logger;

        /// <summary>
        /// Gets the number of connected clients. This is how many clients are connected to the server.
        /// </summary>
        public int ConnectedClientCount => _clientConnections.Count;

        /// <summary>
        /// Gets a value indicating whether the server is currently listening for client connections.
        /// </summary>
        public bool IsListening => _serverListener.IsListening;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerListener"/> class.
        /// </summary>
        /// <param name="sessionManager">For registering the new connections to sessions.</param>
        /// <param name="serverMessageHandler">Handles received server messages.</param>
        /// <param name="serverListener">The server listener that accepts new connections.</param>
        /// <param name="messageSerializationProvider">The message serialization provider.</param>
        /// <param name="logger">A logger for logging.</param>
        public ServerListener(SessionManager sessionManager, ServerMessageHandlerDispatcher serverMessageHandler, IServerListener serverListener,
            IMessageSerializationProvider messageSerializationProvider, ILogger<ServerListener> logger)
        {
            _sessionManager = sessionManager;

            _serverListener = serverListener;
            // Runs once per accepted connection; it records the connection and wires its events
            // before any message can be handled for it.
            _serverListener.NewConnectionProcessor = clientConnection =>
            {
                lock (_clientConnections)
                {
                    _clientConnections.Add(clientConnection);
                }

                // Handle message received:
                clientConnection.Connection.MessageReceived += (object? sender, MessageReceivedEventArgs e) =>
                {
                    // Each raw payload is turned into a message here, so the dispatcher only ever
                    // sees deserialized messages together with the connection that sent them.
                    IMessage message = messageSerializationProvider.GetMessage(e.Message);

                    // Pass on the client connection and the message to the message dispatcher:
                    serverMessageHandler.OnReceive(clientConnection, message);
                };

                // Handle error:
                clientConnection.Connection.ConnectionError += (object? sender, ConnectionErrorEventArgs e) =>
                {
                    // The sender is assumed to be an INetworkConnection; the null-forgiving cast
                    // throws if another sender type raises the event.
                    logger.LogWarning(e.Exception, "Connection error: {ClientId}", (sender as INetworkConnection)!.Endpoint);
                    // Errors and disconnects share one unregister path, so a connection that
                    // raises both is unregistered twice; that must be harmless.
                    UnRegisterClientConnection(clientConnection);
                };

                // Handle disconnect:
                clientConnection.Connection.ConnectionClosed += (object? sender, EventArgs e) =>
                {
                    logger.LogInformation("Client {ClientId} disconnected", (sender as INetworkConnection)!.Endpoint);
                    UnRegisterClientConnection(clientConnection);
                };
            };

            _logger = logger;
        }

        /// <summary>
        /// Executes the server.
        /// </summary>
        /// <param name="stoppingToken">A token used to stop listening for new connections.</param>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Returns only once the inner listener stops, normally after the stopping token is
            // cancelled.
            await _serverListener.Execute(stoppingToken);

            // When the server stops, dispose all connections:
            foreach (var c in _clientConnections.ToList())
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Closes the connection, drops it from every session and forgets it. Repeat calls are
        /// tolerated because Remove just returns false.
        /// </summary>
        private void UnRegisterClientConnection(IClientConnection connection)
        {
            _logger.LogInformation("Unregister Client Connection {ClientId}", connection.Connection.Endpoint);
            // Locks the connection itself; the removal from the list also takes the list lock so it
            // serializes with additions made under that lock.
            lock (connection)
            {
                connection.Close();
                _sessionManager.RemoveFromAllSessions(connection);
                bool removed;
                lock (_clientConnections)
                {
                    removed = _clientConnections.Remove(connection);
                }
                if (removed)
                {
                    _logger.LogInformation("Client {ClientId} removed.", connection.Connection.Endpoint);
                }
            }
        }

        /// <summary>
        /// Disposes this server listener, stopping all listening for new clients, and closing all current client connections.
        /// </summary>
        public override void Dispose()
        {
            // Disposes connections concurrently; a failure on one is logged and does not stop the
            // others from being disposed.
            Parallel.ForEach(_clientConnections, (connection) =>
            {
                try
                {
                    connection.Dispose();
                }
                catch (Exception e)
                {
                    _logger.LogWarning(e, "Exception disposing connection {ClientId}", connection?.Connection?.Endpoint);
                }
            });

            base.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Asynchronously disposes the server listener, stopping all listening for new clients, and closing all current client connections.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // Runs the synchronous Dispose off the caller's thread, then waits for the inner
            // listener to report that it has stopped.
            await Task.Run(Dispose);

            while (_serverListener.IsListening)
            {
                // Polls by yielding and has no timeout, so this never finishes while IsListening
                // stays true.
                await Task.Yield();
            }

            GC.SuppressFinalize(this);
        }

    }
}
