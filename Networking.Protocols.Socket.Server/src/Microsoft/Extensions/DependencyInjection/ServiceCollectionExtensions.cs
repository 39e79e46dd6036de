/*
 * Registers the socket server in the dependency-injection container in one of two ways: a single
 * SocketServerListener bound to the "Sockets" configuration section, or a shared
 * ServerSocketListeners instance exposed under two interfaces.
 */
using Networking.Server.Abstractions.Listeners;
using Networking.Protocols.Socket.Server;
using Microsoft.Extensions.Configuration;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceCollectionExtensions
    {
        public static void AddSocketServerProtocol(this IServiceCollection services,
            IConfiguration configuration)
        {
            services.AddSingleton<IServerListener, SocketServerListener>();
            // Binds the "Sockets" section to the options that the listener reads once, through
            // IOptions, in its constructor.
            services.Configure<SocketServerListener.ServerOptions>(configuration.GetSection("Sockets"));
        }

        /// <summary>
        /// Listeners added at run time through <see cref="IServerSocketListeners"/> instead of the one from "Sockets".
        /// </summary>
        public static void AddSocketServerListeners(this IServiceCollection services)
        {
            services.AddSingleton<ServerSocketListeners>();
            // Both registrations return the one ServerSocketListeners singleton, so
            // IServerListener and IServerSocketListeners resolve to the same object rather than to
            // two separate instances.
            services.AddSingleton<IServerListener>(provider => provider.GetRequiredService<ServerSocketListeners>());
            services.AddSingleton<IServerSocketListeners>(provider => provider.GetRequiredService<ServerSocketListeners>());
        }
    }
}
