/*
 * Registers the socket protocol's keep-alive options and factories. It also sets how each TCP
 * connection's callbacks run. IMessageSerializationProvider, ILoggerFactory and IDispatcher must
 * be resolvable, or GetRequiredService throws when a factory is first built.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking;
using Networking.Connection;
using Networking.Protocols.Socket;
using Networking.Protocols.Socket.Protocol;
using Networking.Serialization;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddSocketProtocol(this IServiceCollection services)
    {
        // The empty Configure adds no settings, so KeepAliveOptions keeps its default values;
        // .Services returns to the collection for chaining.
        return services
            .AddOptions<KeepAliveOptions>()
            .Configure(_ => { }).Services
            .AddSingleton(provider =>
            {
                var serialization = provider.GetRequiredService<IMessageSerializationProvider>();
                var logger = provider.GetRequiredService<ILoggerFactory>();
                var options = provider.GetRequiredService<IOptions<KeepAliveOptions>>().Value;
                return new KeepAliveServiceFactory(serialization, logger, options);
            })
            .AddSingleton(provider =>
            {
                // This resolves the singleton registered above, so both factories share one
                // KeepAliveServiceFactory.
                var factory = provider.GetRequiredService<KeepAliveServiceFactory>();
                var serialization = provider.GetRequiredService<IMessageSerializationProvider>();
                var logger = provider.GetRequiredService<ILogger<TcpConnection>>();
                var dispatcher = provider.GetRequiredService<IDispatcher>();

                // The final argument receives a connection and replaces its Dispatcher.
                return new TcpConnectionFactory(factory, serialization, provider.GetRequiredService<ILoggerFactory>(), connection =>
                {
                    connection.Dispatcher = callback =>
                    {
                        // The try/catch sits inside the action handed to IDispatcher, so a
                        // throwing callback is caught where it runs instead of escaping the
                        // dispatcher.
                        dispatcher.Invoke(() =>
                        {
                            try
                            {
                                callback.Invoke();
                            }
                            catch (Exception error)
                            {
                                logger.LogError(error, "Unhandled error");
                            }
                        });
                    };
                });
            })
            .AddSingleton<INetworkConnectionFactory>(provider => provider.GetRequiredService<TcpConnectionFactory>());
    }
}
