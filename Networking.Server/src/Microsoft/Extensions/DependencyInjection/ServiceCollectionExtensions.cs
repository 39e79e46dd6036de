/*
 * Registers the server's services with the dependency injection container: logging, connection and
 * message processing, per-session id translation, analytics, sessions and their persistence,
 * message type providers, and the ServerMessageHandler types in this assembly.
 * ServerBackgroundService is one singleton that the hosted service and both provider interfaces
 * resolve to, and ISessionManager resolves to the SessionManager singleton. The
 * ServerMessageHandlerDispatcher is built by a factory from the registered handlers, the type
 * provider, the session manager and the configured options.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking.MessageHandlers;
using Networking.Messages;
using Networking.Serialization;
using Networking.Server;
using Networking.Server.Analytics;
using Networking.Server.Messages;
using Networking.Server.Sessions;
using Networking.Server.Configuration;
using Networking.Server.MessageHandlers;
using Networking.Server.Persistence;
using System.Reflection;
using Networking;

// ReSharper disable once CheckNamespace
namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
   /// <summary>
   /// Entry point for hosts; returns the same collection so further registrations can be chained.
   /// </summary>
   public static IServiceCollection AddNetworkingServer(this IServiceCollection services)
   {
      _ = services.AddNetworkingServerInternals();

      return services;
   }

   private static IServiceCollection AddNetworkingServerInternals(this IServiceCollection services)
   {
      // The forwarding registrations use factories that resolve the concrete singleton, so the
      // interfaces and the hosted service share one instance rather than each creating its own.
      _ = services.AddLogging()
         .AddNetworking()
         .AddIntSelection()
         .AddAnalytics()
         .AddSessions()
         .AddHandlerNumberSelection()
         .AddAllMessageHandlersInAssemblies(typeof(ServiceCollectionExtensions).Assembly)
         .AddSingleton<IServerConnectedClientsProvider>(provider => provider.GetRequiredService<ServerBackgroundService>())
         .AddSingleton<IClientConnectionProvider>(provider => provider.GetRequiredService<ServerBackgroundService>())
         .AddSingleton<ServerBackgroundService>()
         .AddHostedService(provider => provider.GetRequiredService<ServerBackgroundService>())
         .AddSingleton<ISessionManager>(provider => provider.GetRequiredService<SessionManager>())
         .Configure<MessageHandlerDispatcherOptions>(options => { options.NoMessageHandlerProcessor = null; })
         .AddSingleton(provider =>
         {
            // Every registered IMessageHandler is handed to the dispatcher.
            IEnumerable<IMessageHandler> messageHandlers = provider.GetServices<IMessageHandler>();
            IMessageTypeProvider messageTypeProvider = provider.GetRequiredService<IMessageTypeProvider>();
            // Resolves the concrete SessionManager, the same instance ISessionManager forwards to.
            SessionManager sessionManager = provider.GetRequiredService<SessionManager>();
            ILoggerFactory loggerFactory = provider.GetRequiredService<ILoggerFactory>();
            // Reading Value applies the Configure delegate above, so NoMessageHandlerProcessor
            // arrives as null.
            MessageHandlerDispatcherOptions options = provider.GetRequiredService<IOptions<MessageHandlerDispatcherOptions>>()
               .Value;
            return new ServerMessageHandlerDispatcher(
               provider, messageHandlers, messageTypeProvider, sessionManager, loggerFactory, options
            );
         });
      return services;
   }

   /// <summary>
   /// Registers the client connection factory, the default message processor and one shared
   /// Dispatcher as IDispatcher.
   /// </summary>
   private static IServiceCollection AddNetworking(this IServiceCollection services)
   {
      services.AddClientConnectionFactory();
      services.AddDefaultMessageProcessor();
      return services.AddSingleton<IDispatcher, Dispatcher>();
   }

   // Transient: every session gets its own translation, so int ids start at 0 per session.
   private static IServiceCollection AddIntSelection(this IServiceCollection services) =>
      services.AddTransient<GuidToIntTranslation>();

   private static IServiceCollection AddAnalytics(this IServiceCollection services) =>
      services.AddSingleton<IAnalyticsService, AnalyticsService>();

   private static IServiceCollection AddSessions(this IServiceCollection services)
   {
      // Makes IOptions<SessionsConfiguration> resolvable; this call binds no values to it.
      services.AddOptions<SessionsConfiguration>();
      // SessionClients is transient, so each resolution gets a fresh instance, while the manager,
      // factory, mapper and JSON persistence service are shared.
      return services.AddSingleton<SessionManager>()
         .AddSingleton<ISessionFactory, SessionFactory>()
         .AddTransient<SessionClients>()
         .AddSingleton<SessionMapper>()
         .AddSingleton<ISessionsPersistenceService, JsonSessionsPersistenceService>();
   }

   /// <summary>
   /// Both message type providers are pointed at the assembly that defines Message.
   /// </summary>
   private static IServiceCollection AddHandlerNumberSelection(this IServiceCollection services)
   {
      services.AddMessageTypeProvider();
      services.AddMessageAttributeTypeProvider();
      services.ConfigureMessageTypeProvider(typeof(Message).Assembly);
      services.ConfigureMessageAttributeTypeProvider(typeof(Message).Assembly);
      return services;
   }

   /// <summary>
   /// Registers handlers of type ServerMessageHandler from the given assembly; the caller passes
   /// this server assembly.
   /// </summary>
   private static IServiceCollection AddAllMessageHandlersInAssemblies(this IServiceCollection services, Assembly assembly)
   {
      services.AddMessageHandlers<ServerMessageHandler>(assembly);
      return services;
   }
}
