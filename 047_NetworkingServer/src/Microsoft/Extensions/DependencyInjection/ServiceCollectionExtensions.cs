using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking.ConnectionLoops;
using Networking.MessageHandlers;
using Networking.Messages;
using Networking.Serialization;
using Networking.Server;
using Networking.Server.Analytics;
using Networking.Server.ConnectionProviders;
using Networking.Server.Messages;
using Networking.Server.Sessions;

// ReSharper disable once CheckNamespace
namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
   /// <summary>
   /// This is the public entry point and it returns the same collection so calls can be chained.
   /// </summary>
   public static IServiceCollection AddNetworkingServer(this IServiceCollection services)
   {
      _ = services.AddNetworkingServerInternals();

      return services;
   }

   private static IServiceCollection AddNetworkingServerInternals(this IServiceCollection services)
   {
      // The three ServerBackgroundService interfaces resolve through the concrete singleton, so
      // every consumer shares one instance. Registering the interfaces directly would create
      // separate instances.
      _ = services.AddLogging()
         .AddNetworking()
         .AddIntSelection()
         .AddAnalytics()
         .AddSessions()
         .AddHandlerNumberSelection()
         .AddAllMessageHandlersInAssemblies(typeof(ServiceCollectionExtensions).Assembly)
         .AddNetworkObjectBehaviours()
         .AddSingleton<IServerConnectedClientsProvider>(provider => provider.GetRequiredService<ServerBackgroundService>())
         .AddSingleton<IClientConnectionProvider>(provider => provider.GetRequiredService<ServerBackgroundService>())
         .AddSingleton(provider => provider.GetRequiredService<ServerBackgroundService>())
         .AddSingleton<ISessionManager>(provider => provider.GetRequiredService<SessionManager>())
         .Configure<MessageHandlerDispatcherOptions>(options => { options.NoMessageHandlerProcessor = null; })
         .AddSingleton(provider =>
         {
            // The dispatcher is built by hand so that it gets the concrete SessionManager and the
            // options value that has already been resolved.
            IEnumerable<IMessageHandler> messageHandlers = provider.GetServices<IMessageHandler>();
            IMessageTypeProvider messageTypeProvider = provider.GetRequiredService<IMessageTypeProvider>();
            SessionManager sessionManager = provider.GetRequiredService<SessionManager>();
            ILoggerFactory loggerFactory = provider.GetRequiredService<ILoggerFactory>();
            MessageHandlerDispatcherOptions options = provider.GetRequiredService<IOptions<MessageHandlerDispatcherOptions>>()
               .Value;
            ServerMessageHandlerDispatcher handler = new(
               provider, messageHandlers, messageTypeProvider, sessionManager, loggerFactory, options
            );
            return handler;
         });
      return services;
   }
}
