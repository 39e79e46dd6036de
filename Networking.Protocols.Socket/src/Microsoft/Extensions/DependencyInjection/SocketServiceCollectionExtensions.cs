/*
 * Registers the socket protocol's services in a dependency-injection container. These are
 * keep-alive options with their defaults, a singleton KeepAliveServiceFactory, and a singleton
 * TcpConnectionFactory that is also exposed as INetworkConnectionFactory. It also passes the
 * keep-alive message's assembly to ConfigureMessageTypeProvider. Resolving these services needs
 * IMessageSerializationProvider, ILoggerFactory and IDispatcher to be registered too, because
 * GetRequiredService throws when one is absent.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking;
using Networking.Protocols.Socket;
using Networking.Protocols.Socket.Messages;
using Networking.Protocols.Socket.Protocol;
using Networking.Serialization;

namespace Microsoft.Extensions.DependencyInjection;

public static class SocketServiceCollectionExtensions
{
    public static void AddSocketProtocol(this IServiceCollection services)
    {
        // The no-op configuration registers the options so IOptions<KeepAliveOptions> resolves. It
        // yields DeadTime 200 and KeepAliveInterval 1 unless other configuration changes them.
        services.Configure<KeepAliveOptions>(_ => { });

        services.AddSingleton(provider => {
            var messageSerializationProvider = provider.GetRequiredService<IMessageSerializationProvider>();
            var loggerFactory = provider.GetRequiredService<ILoggerFactory>();
            var keepAliveOptions = provider.GetRequiredService<IOptions<KeepAliveOptions>>().Value;

            return new KeepAliveServiceFactory(messageSerializationProvider, loggerFactory, keepAliveOptions);
        });

        services.AddSingleton(provider => {
            var keepAliveServiceFactory = provider.GetRequiredService<KeepAliveServiceFactory>();
            var messageSerializationProvider = provider.GetRequiredService<IMessageSerializationProvider>();
            var loggerFactory = provider.GetRequiredService<ILoggerFactory>();
            var dispatcher = provider.GetRequiredService<IDispatcher>();

            return new TcpConnectionFactory(
                keepAliveServiceFactory,
                messageSerializationProvider,
                loggerFactory,
                connection => {
                    // Each connection raises its events through this delegate. The delegate runs
                    // them via IDispatcher and logs any exception a handler throws instead of
                    // propagating it.
                    connection.Dispatcher = callback => dispatcher.Invoke(() => {
                        try {
                            callback();
                        } catch (Exception e) {
                            loggerFactory.CreateLogger("SocketServiceCollectionExtensions").LogError(e, "Unhandled error");
                        }
                    });
                });
        });

        // Forwards to the TcpConnectionFactory singleton, so both registrations yield the same
        // instance.
        services.AddSingleton<Networking.Connection.INetworkConnectionFactory>(provider => provider.GetRequiredService<TcpConnectionFactory>());

        services.ConfigureMessageTypeProvider(typeof(KeepAliveMessage).Assembly);
    }
}
