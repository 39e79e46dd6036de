/*
 * Accepts TCP connections on a configured address and port. Each accepted socket is wrapped by the
 * two connection factories and passed to NewConnectionProcessor. Execute picks the address and
 * starts a loop that issues a BeginAccept and then waits on a semaphore. AcceptCallback releases
 * that semaphore when its accept finishes, so the loop can get only ListenBacklog accepts ahead
 * before it blocks. Cancellation also releases the semaphore and clears IsListening.
 */
using Networking.Connection;
using Networking.Server.Abstractions.Listeners;
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;

namespace Networking.Protocols.Socket.Server
{
    public class SocketServerListener : IServerListener, IDisposable
    {
        private readonly SemaphoreSlim _listenBacklog;
        private readonly TcpConnectionFactory _tcpConnectionFactory;
        private readonly ILogger<SocketServerListener> _logger;
        private readonly IClientConnectionFactory _clientConnectionFactory;
        private readonly ServerOptions _serverOptions;

        public Action<IClientConnection> NewConnectionProcessor { get; set; }
        /// <summary>
        /// Set to true when the loop task starts, and set to false on cancellation or when the loop
        /// exits.
        /// </summary>
        public bool IsListening { get; private set; }

        public SocketServerListener(TcpConnectionFactory tcpConnectionFactory,
            ILogger<SocketServerListener> logger, IClientConnectionFactory clientConnectionFactory,
            IOptions<ServerOptions> serverOptionsAccessor)
        {
            _tcpConnectionFactory = tcpConnectionFactory;
            _logger = logger;
            _clientConnectionFactory = clientConnectionFactory;
            _serverOptions = serverOptionsAccessor.Value;
            // The initial count is the number of waits that succeed at once. With ListenBacklog 2,
            // the first two iterations pass straight through and the third blocks with three
            // accepts pending.
            _listenBacklog = new SemaphoreSlim(_serverOptions.ListenBacklog);
            NewConnectionProcessor = null;
        }

        public async Task Execute(CancellationToken cancellationToken)
        {
            // A missing or empty IpAddress falls back to IPv6Any. IPAddress.Parse throws
            // FormatException on text it cannot read.
            var ipAddress = !string.IsNullOrEmpty(_serverOptions.IpAddress)
                ? IPAddress.Parse(_serverOptions.IpAddress)
                : IPAddress.IPv6Any;
            await StartListening(ipAddress, _serverOptions.Port, cancellationToken);
        }

        private async Task StartListening(IPAddress ipAddress, int port, CancellationToken cancellationToken)
        {
            var localEndPoint = new IPEndPoint(ipAddress, port);
            // Create a TCP/IP socket.  
            var listener = new System.Net.Sockets.Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            if (ipAddress.AddressFamily == AddressFamily.InterNetworkV6)
            {
                // Clearing IPv6Only makes the socket dual-stack, so an IPv6 wildcard also accepts
                // IPv4 clients as mapped addresses.
                listener.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
            }
            // Linger is disabled, so the one-second timeout has no effect and closing the socket
            // returns at once.
            listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger,
                new LingerOption(false, 1));

            try
            {
                // Bind the socket to the local endpoint and listen for incoming connections.  
                listener.Bind(localEndPoint);
                // This is the operating system's queue of pending connections, separate from the
                // ListenBacklog semaphore.
                listener.Listen(100);
                // The catch covers a cancellation that fires after the finally block below has
                // disposed the semaphore.
                cancellationToken.Register(() =>
                {
                    try
                    {
                        _listenBacklog.Release();
                        IsListening = false;
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                });

                _logger.LogInformation("Start listening");
                await Task.Run(async () =>
                {
                    IsListening = true;
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        _logger.LogInformation("Spawning a new connection listener. Remaining {Remaining}:",
                            _listenBacklog.CurrentCount);

                        // This call is not awaited. The callback runs when a client connects, and
                        // it gets the listening socket as its state so it can call EndAccept.
                        listener.BeginAccept(AcceptCallback, listener);

                        // Wait until a connection is made before continuing.
                        await _listenBacklog.WaitAsync(cancellationToken);
                    }

                    // Disposing the socket completes any pending accepts, and their EndAccept
                    // throws ObjectDisposedException, which AcceptCallback catches.
                    listener.Dispose();
                    IsListening = false;
                    _logger.LogInformation("Stop listening");
                }, cancellationToken);
            }
            finally
            {
                // This runs only after the loop task ends. Any Release after this point throws
                // ObjectDisposedException, which both release sites catch.
                _listenBacklog.Dispose();
            }
        }

        private void AcceptCallback(IAsyncResult ar)
        {
            try
            {
                // Get the socket that handles the client request.  
                var tcpListener = (System.Net.Sockets.Socket)ar.AsyncState;
                var handler = tcpListener.EndAccept(ar);

                var clientConnection = _clientConnectionFactory.Create(_tcpConnectionFactory.Create(handler));
                // When no processor is set, the connection is still created but is not handed on.
                NewConnectionProcessor?.Invoke(clientConnection);
            }
            catch (Exception e) when (e is ObjectDisposedException or SocketException)
            {
                _logger.LogError(e, "Could not dispose Object on Client Connection");
            }
            finally
            {
                try
                {
                    // Releasing in finally means a failed accept still frees its slot, so the loop
                    // keeps issuing new accepts.
                    _listenBacklog.Release();
                }
                catch (Exception e) when (e is ObjectDisposedException or SocketException)
                {
                    _logger.LogError(e, "Could not dispose Object on Semaphore Release");
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Bound from configuration. ListenBacklog is read in the constructor, and IpAddress and
        /// Port are read in Execute.
        /// </summary>
        public class ServerOptions
        {
            public string IpAddress { get; set; }
            public int Port { get; set; }
            public float WaitDelay { get; set; }
            public int ListenBacklog { get; set; }
        }
    }
}
