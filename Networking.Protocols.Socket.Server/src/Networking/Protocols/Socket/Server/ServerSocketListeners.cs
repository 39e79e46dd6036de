/*
 * Presents socket listeners added at any time as one IServerListener: each is started at once on a
 * shared stopping token, and connections from any of them go to this object's
 * NewConnectionProcessor. Execute waits for its own token, cancels the shared one through the
 * registration, then waits for all listener tasks.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking.Connection;
using Networking.Server.Abstractions.Listeners;

namespace Networking.Protocols.Socket.Server
{
    /// <summary>
    /// Socket listeners added while the server runs; the server runs the whole set as its one listener.
    /// </summary>
    public interface IServerSocketListeners
    {
        IServerListener AddListener(string protocol, Action<SocketServerListener.ServerOptions> configure);
    }

    public sealed class ServerSocketListeners(IServiceProvider provider, ILogger<ServerSocketListeners> logger)
        : IServerSocketListeners, IServerListener
    {
        private readonly CancellationTokenSource _stopping = new();
        private readonly ConcurrentBag<(SocketServerListener Listener, Task Task)> _listeners = [];

        public Action<IClientConnection> NewConnectionProcessor { get; set; }
        public bool IsListening => _listeners.Any(l => l.Listener.IsListening);

        public IServerListener AddListener(string protocol, Action<SocketServerListener.ServerOptions> configure)
        {
            var options = new SocketServerListener.ServerOptions();
            configure(options);
            logger.LogInformation("Adding {Protocol} listener on port {Port}", protocol, options.Port);
            var listener = ActivatorUtilities.CreateInstance<SocketServerListener>(provider, Options.Create(options));
            // The processor is read when a connection arrives, so one set after AddListener is
            // still used.
            listener.NewConnectionProcessor = connection => NewConnectionProcessor(connection);
            // The listener begins running here, before Execute is called or even without it.
            _listeners.Add((listener, listener.Execute(_stopping.Token)));
            return listener;
        }

        public async Task Execute(CancellationToken cancellationToken)
        {
            using var registration = cancellationToken.Register(_stopping.Cancel);
            // ContinueWith absorbs the cancellation, so the wait for the listeners still runs;
            // listener failures are absorbed the same way.
            await Task.Delay(Timeout.Infinite, cancellationToken).ContinueWith(_ => { });
            await Task.WhenAll(_listeners.Select(l => l.Task)).ContinueWith(_ => { });
        }

        public void Dispose() => _stopping.Dispose();
    }
}
