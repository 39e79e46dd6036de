/*
 * Registers the Monitor's services in a dependency injection container. AddMonitor adds the shared
 * infrastructure first, then the command line, the monitor options, the server communication and
 * finally the library services. Communication options are bound from the "Communication" section,
 * and a server host given on the command line overrides the bound value through
 * post-configuration. The hub client options and the REST clients read those options lazily, when
 * they are first resolved or created. Each REST client takes its base address from
 * ICommunicationService and its bearer token from the shared CommunicationContext when the client
 * is created, not when it is registered.
 */
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Lorronix.Monitor.Library.Bootstrap;
using Lorronix.Monitor.Library.Communication;
using Lorronix.Monitor.Library.Configuration;
using Lorronix.Monitor.Library.Applications;
using System.Globalization;
using Lorronix.Applications.Application;
using System.IO.Abstractions;
using Lorronix.Monitor.Library.Discover;
using Lorronix.Monitor.Library.Communication.MessageHandlers;
using Lorronix.Communication.Protocols.SignalR;
using Lorronix.Communication.Messages;
using System.Net.Http.Headers;
using Lorronix.Communication.Context;
using Lorronix.Library.Services.Scenes.NativeAssemblies;
using Lorronix.Monitor.Library.Scenes;
using Lorronix.Applications;
using Lorronix.Communication.Serialization;
using Lorronix.Communication.Serialization.Json;
using Lorronix.Applications.Configuration;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Core.Extensions;
using Microsoft.Extensions.Logging;
using Lorronix.Communication;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Lorronix.Applications.Unity;
using Lorronix.Communication.SignalR;
using Lorronix.Monitor.Library.Battery;
using Lorronix.Monitor.Library.CommandLine;

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// Extension methods to configure services of monitor library.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Adds services of the monitor library.
        /// </summary>
        /// <param name="services">Service collection</param>
        public static void AddMonitorLibraryServices(
                    this IServiceCollection services)
        {
            // The generic host starts hosted services in registration order, so when this is
            // called from AddMonitor, this service starts after the two communication hosted
            // services added by AddMonitorCommunication.
            services.AddHostedService<MonitorHostedService>();

            // This is a named plain HttpClient rather than a typed one; consumers get it by name
            // from IHttpClientFactory, and its base address and headers are applied each time such
            // a client is created.
            services.AddMonitorUpdatesClient();

            services.AddSingleton<IApplicationDownloader, ApplicationDownloader>();
            services.AddSingleton<IApplicationResolver, ApplicationResolver>();
            services.AddSingleton<IApplicationMap, ApplicationMap>();

            services.AddSingleton<IScenesNativeAssembliesResolver, ScenesNativeAssembliesResolver>();
            services.AddSingleton<IApplicationUpdateService, MonitorApplicationUpdateService>();

            // The factory runs on the first resolve and builds one serializer around the
            // JsonSerializerOptions held by the container, so every consumer shares that
            // serializer and those options.
            services.AddSingleton<ICommunicationSerializer>(container =>
            {
                var options = container.GetRequiredService<IOptions<JsonSerializerOptions>>();
                return new CommunicationSystemTextJsonSerializer(options.Value);
            });

            // The configure action runs when ConfigurationOptions is first read, not now, and it
            // overwrites any bound value for this property.
            services.Configure<ConfigurationOptions>(options =>
            {
                options.ConfigurationDialogContentName = "ConfigurationDialogContent";
            });
        }



        /// <summary>
        /// Adds every service the Monitor's jobs run on, each part through its own registration; the
        /// application adds its views, dialogs, dispatcher, exit and battery services.
        /// </summary>
        public static void AddMonitor(this IServiceCollection services, IConfiguration configuration, MonitorCommandLineOptions commandLineOptions)
        {
            // TryAdd keeps an IFileSystem or environment provider that was registered before
            // AddMonitor, so a host or test can substitute its own implementation.
            services.TryAddSingleton<IFileSystem, FileSystem>();
            services.TryAddSingleton<IEnvironmentVariableProvider>(new SystemEnvironmentProvider());
            // Only a null machine name falls back to the operating system's name; an empty string
            // from the command line is passed through as it is.
            services.AddEnvironment(commandLineOptions.MachineName ?? Environment.MachineName, AppContext.BaseDirectory);
            services.AddVersionProvider();
            services.AddProgressFactory();
            services.AddCultureInfoProvider();
            services.AddWebProxyService();
            services.AddCommunicationConfiguration(configuration);
            services.AddSerialization();
            services.AddProcessIntegration();
            services.AddCache(configuration);
            services.AddFiles(configuration);
            services.AddApplicationFilesConfiguration();
            services.AddDeviceLocator();
            services.AddDeviceServices();
            services.AddApplicationUpdater(configuration);
            services.AddClientConnectionChecker();
            services.TryAddSingleton<Log4NetProvider>();
            services.AddMonitorNetworkingServer();
            // PostConfigure actions run after every Configure action, whatever the registration
            // order, so the command-line host still wins over the "Communication" section bound in
            // AddMonitorCommunication.
            services.AddMonitorCommandLine(commandLineOptions);
            services.AddMonitorConfiguration(configuration);
            services.AddMonitorCommunication(configuration);
            // Added last, so MonitorHostedService is registered after the communication hosted
            // services and starts after them.
            services.AddMonitorLibraryServices();
        }


        /// <summary>
        /// Adds the communication with the server: discovery, authentication, the hub connection with
        /// its message handlers, the REST clients and the status and battery messages.
        /// </summary>
        public static void AddMonitorCommunication(this IServiceCollection services, IConfiguration configuration)
        {
            // The options binding is registered first, but the hub options, the clients and the
            // handlers read it only when they are resolved, so this order is not required for
            // correctness.
            services.AddMonitorCommunicationConfiguration(configuration);
            services.AddAutoDiscover();
            services.AddHubClientOptions();
            services.AddHubClientFactory();
            services.AddHubConnectionFactory();
            services.AddMonitorHubClientBuilder();
            services.AddCommunicationClients();
            services.AddCommunicationMessageHandlers();

            // The empty delegates register both context types as options; IOptions caches one
            // default-constructed instance each, so the CommunicationContext read by AddClient is
            // one shared object, and whatever token it holds when a client is created is the one
            // used.
            services.Configure<CommunicationContext>(_ => { });
            services.Configure<MonitorCommunicationContext>(_ => { });
            services.AddSingleton<SignalRConnector>();
            services.AddSingleton<IMessageSenderService, MessageSenderService>();
            services.AddSingleton<IAuthenticationCommunicationHandler, AuthenticationCommunicationHandler>();
            services.AddSingleton<IEquipmentCommunicationHandler, EquipmentCommunicationHandler>();
            services.AddSingleton<INetworkingServerCommunicationHandler, NetworkingServerCommunicationHandler>();
            services.AddSingleton<ICommunicationService, CommunicationService>();
            services.AddSingleton<IUnityArgumentsBuilder, MonitorUnityArgumentsBuilder>();
            // Both hosted services start in this order, before MonitorHostedService when added
            // through AddMonitor.
            services.AddHostedService<MessagesCommunicationHostedService>();
            services.AddHostedService<BatteryCommunicationHostedService>();
        }


        /// <summary>
        /// Registers the parsed command line; a server host given there replaces the configured one.
        /// </summary>
        public static void AddMonitorCommandLine(this IServiceCollection services, MonitorCommandLineOptions commandLineOptions)
        {
            // Options.Create wraps the already-parsed object, so it is not bound to configuration
            // and no post-configure or validation step applies to it.
            services.AddSingleton(Microsoft.Extensions.Options.Options.Create(commandLineOptions));
            services.PostConfigure<CommunicationOptions>(options =>
            {
                // A null or empty host leaves the configured value untouched; for example, a
                // configured "server-a" with "server-b" on the command line becomes "server-b".
                if (!string.IsNullOrEmpty(commandLineOptions.ServerHost))
                {
                    options.ServerHost = commandLineOptions.ServerHost;
                }
            });
        }


        /// <summary>
        /// Adds auto discover service.
        /// </summary>
        /// <param name="services">Service collection</param>
        internal static void AddAutoDiscover(this IServiceCollection services)
        {
            services.AddSingleton<IAutoDiscover, AutoDiscover>();
        }


        /// <summary>
        /// Binds the 'Communication' configuration section to one or 
        /// more instances of <see cref="CommunicationOptions"/> and registers them
        /// for dependency injection.
        /// </summary>
        internal static void AddMonitorCommunicationConfiguration(
                this IServiceCollection services,
                IConfiguration configuration)
        {
            // Validation on start makes the host run ValidateCommunicationOptions while starting,
            // so an invalid "Communication" section stops startup instead of failing at first use.
            services
                .Configure<CommunicationOptions>(configuration.GetSection(
                    "Communication"))
                .AddSingleton<IValidateOptions<CommunicationOptions>,
                    ValidateCommunicationOptions>()
                .AddOptionsWithValidateOnStart<CommunicationOptions,
                    ValidateCommunicationOptions>();
        }


        #region Hub Client Options


        /// <summary>
        /// The factory runs once, on the first resolve, and the result is a singleton, so later
        /// changes to CommunicationOptions do not reach the hub client. ReconnectDelays is given in
        /// seconds and converted here; for example, [0, 2, 10] becomes 0 s, 2 s and 10 s, and a
        /// null array stays null.
        /// </summary>
        internal static void AddHubClientOptions(this IServiceCollection services)
        {
            services.AddSingleton(serviceProvider =>
            {
                var communicationOptions = serviceProvider
                    .GetRequiredService<IOptions<CommunicationOptions>>();

                var hubClientOptions = new HubClientOptions
                {
                    KeepAliveInterval = communicationOptions.Value.KeepAliveInterval,
                    ConnectionTimeout = communicationOptions.Value.ConnectionTimeout,
                    ServerTimeout = communicationOptions.Value.ServerTimeout,
                    Transports = communicationOptions.Value.Transports,
                    AutomaticReconnect = communicationOptions.Value.AutomaticReconnect,

                    ReconnectDelays = communicationOptions.Value.ReconnectDelays?
                        .Select(d => TimeSpan.FromSeconds(d)).ToArray()
                };

                // The options object is registered as IOptions<HubClientOptions>, the type the hub
                // connection code resolves.
                return Microsoft.Extensions.Options.Options.Create(hubClientOptions);
            });
        }


        #endregion


        #region Client builder


        internal static void AddMonitorHubClientBuilder(this IServiceCollection services)
        {
            // The connection configuration looks up this builder by its Name among all
            // IHubClientBuilder registrations. First throws InvalidOperationException if none is
            // named "MonitorHubClient", so the builder's Name and this string must stay equal.
            services.AddSingleton<IHubClientBuilder, MonitorHubClientBuilder>();
            // The hub connection factory applies this builder to the connection of the same name.
            services.ConfigureHubConnectionHttpConnection("MonitorHubClient", (serviceProvider, options) =>
                serviceProvider.GetServices<IHubClientBuilder>().First(builder => builder.Name == "MonitorHubClient").ConfigureConnection(options));
        }


        #endregion


        #region Communication handlers


        /// <summary>
        /// Each handler is a separate IMessageHandler registration, so resolving
        /// IEnumerable&lt;IMessageHandler&gt; yields all five handlers in this order.
        /// </summary>
        private static void AddCommunicationMessageHandlers(
                this IServiceCollection services)
        {
            services.AddSingleton<IMessageHandler, ProcessCloseMessageHandler>();
            services.AddSingleton<IMessageHandler, ProcessKillMessageHandler>();
            services.AddSingleton<IMessageHandler, ProcessLaunchMessageHandler>();
            services.AddSingleton<IMessageHandler, ProcessRestartMessageHandler>();
            services.AddSingleton<IMessageHandler, ProcessShutdownMessageHandler>();
        }


        #endregion


        #region Options


        /// <summary>
        /// Binds the 'Configuration' configuration section to one or 
        /// more instances of <see cref="MonitorOptions"/> and registers them
        /// for dependency injection.
        /// </summary>
        public static void AddMonitorConfiguration(
                    this IServiceCollection services,
                    IConfiguration configuration)
        {
            // As with the communication options, ValidateMonitorOptions runs at host start, so a
            // bad "Configuration" section fails startup.
            services
                .Configure<MonitorOptions>(configuration.GetSection(
                    "Configuration"))
                .AddSingleton<IValidateOptions<MonitorOptions>,
                    ValidateMonitorOptions>()
                .AddOptionsWithValidateOnStart<MonitorOptions,
                    ValidateMonitorOptions>();

            // IOptions is covariant, so this hands out the same cached IOptions<MonitorOptions>
            // instance, and code that asks for the base options type sees the post-configured
            // monitor values.
            services.AddSingleton<IOptions<BaseApplicationOptions>>(serviceProvider =>
            {
                return serviceProvider.GetRequiredService<IOptions<MonitorOptions>>();
            });

            // The post-configure action applies only to the default-named options; it runs once
            // after binding, because IOptions caches the value.
            services.AddSingleton<IPostConfigureOptions<MonitorOptions>>(serviceProvider =>
            {
                var fileSystem = serviceProvider.GetRequiredService<IFileSystem>();
                var versionProvider = serviceProvider.GetRequiredService<IVersionProvider>();

                return new PostConfigureOptions<MonitorOptions>(Microsoft.Extensions.Options.Options.DefaultName,
                    options =>
                    {
                        // Environment variables are expanded first, then forward slashes become
                        // the platform separator; for example, "%LOCALAPPDATA%/Monitor" with
                        // LOCALAPPDATA set to C:\Data becomes "C:\Data\Monitor" on Windows. A null
                        // or empty path is left as it is.
                        if (string.IsNullOrEmpty(options.UserDataPath) == false)
                        {
                            options.UserDataPath = Environment
                                .ExpandEnvironmentVariables(options.UserDataPath)
                                .Replace('/', fileSystem.Path.DirectorySeparatorChar);
                        }

                        if (string.IsNullOrEmpty(options.ApplicationDataPath) == false)
                        {
                            // The short version replaces the {0} placeholder before expansion; for
                            // example, "%PROGRAMDATA%/Monitor/{0}" with version "2.1" becomes
                            // ".../Monitor/2.1". Any other unescaped brace in the path makes
                            // string.Format throw a FormatException.
                            options.ApplicationDataPath = string.Format(
                                CultureInfo.InvariantCulture,
                                options.ApplicationDataPath,
                                versionProvider.GetShortVersionString());

                            options.ApplicationDataPath = Environment
                                .ExpandEnvironmentVariables(options.ApplicationDataPath)
                                .Replace('/', fileSystem.Path.DirectorySeparatorChar);
                        }

                        // LogsPath gets the same expansion and separator change as UserDataPath,
                        // without a version placeholder.
                        if (string.IsNullOrEmpty(options.LogsPath) == false)
                        {
                            options.LogsPath = Environment
                                .ExpandEnvironmentVariables(options.LogsPath)
                                .Replace('/', fileSystem.Path.DirectorySeparatorChar);
                        }
                    });
            });
        }


        #endregion


        #region Monitor clients


        /// <summary>
        /// Each typed client gets its own client name, and that name also keys its primary handler
        /// configuration in AddClient.
        /// </summary>
        internal static void AddCommunicationClients(this IServiceCollection services)
        {
            services.AddApplicationsClient();
            services.AddEquipmentsClient();
            services.AddNotificationsClient();
            services.AddAccountClient();
            services.AddRoomPlayerScenesClient();
        }


        /// <summary>
        /// Each client factory below builds its client with the container's JsonSerializerOptions
        /// and sets ReadResponseAsString on the new instance.
        /// </summary>
        private static void AddApplicationsClient(this IServiceCollection services)
        {
            services.AddClient<IApplicationsClient, ApplicationsClient>("ApplicationsClient",
                (httpClient, serviceProvider) =>
                {
                    var jsonSerializerOptions = serviceProvider
                        .GetRequiredService<IOptions<JsonSerializerOptions>>();

                    return new ApplicationsClient(httpClient, jsonSerializerOptions.Value)
                    {
                        ReadResponseAsString = true
                    };
                });
        }


        private static void AddEquipmentsClient(this IServiceCollection services)
        {
            services.AddClient<IEquipmentsClient, EquipmentsClient>("EquipmentsClient",
                (httpClient, serviceProvider) =>
                {
                    var jsonSerializerOptions = serviceProvider
                        .GetRequiredService<IOptions<JsonSerializerOptions>>();

                    return new EquipmentsClient(httpClient, jsonSerializerOptions.Value)
                    {
                        ReadResponseAsString = true
                    };
                });
        }


        private static void AddMonitorUpdatesClient(this IServiceCollection services)
        {
            // The same name is passed to the handler configuration, so this client's primary
            // handler is configured under "MonitorUpdatesClient".
            services.AddHttpClient("MonitorUpdatesClient")
                .ConfigureHttpClient((serviceProvider, httpClient) =>
                {
                    TryToSetBaseAddress(httpClient, serviceProvider);

                    httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
                })
                .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
                {
                    messageHandler.AddDefaultHttpMessageHandlerConfiguration("MonitorUpdatesClient", serviceProvider);
                });
        }


        private static void AddNotificationsClient(this IServiceCollection services)
        {
            services.AddClient<INotificationsClient, NotificationsClient>("NotificationsClient",
                (httpClient, serviceProvider) =>
                {
                    var jsonSerializerOptions = serviceProvider
                        .GetRequiredService<IOptions<JsonSerializerOptions>>();

                    return new NotificationsClient(httpClient, jsonSerializerOptions.Value)
                    {
                        ReadResponseAsString = true
                    };
                });
        }


        private static void AddAccountClient(this IServiceCollection services)
        {
            services.AddClient<IAccountClient, AccountClient>("AccountHttpClient",
                (httpClient, serviceProvider) =>
                {
                    var jsonSerializerOptions = serviceProvider
                        .GetRequiredService<IOptions<JsonSerializerOptions>>();

                    return new AccountClient(httpClient, jsonSerializerOptions.Value)
                    {
                        ReadResponseAsString = true
                    };
                });
        }


        private static void AddRoomPlayerScenesClient(this IServiceCollection services)
        {
            services.AddClient<IRoomPlayerScenesClient, RoomPlayerScenesClient>(
                "RoomPlayerScenesHttpClient",
                (httpClient, serviceProvider) =>
                {
                    var jsonSerializerOptions = serviceProvider
                        .GetRequiredService<IOptions<JsonSerializerOptions>>();

                    return new RoomPlayerScenesClient(httpClient, jsonSerializerOptions.Value)
                    {
                        ReadResponseAsString = true
                    };
                });
        }


        /// <summary>
        /// Typed clients are transient, so the factory below runs on every resolve and reads the
        /// current server address and token at that moment. The factory's ConfigureHttpClient
        /// actions, here the default headers, run when the HttpClient is created, before the typed
        /// factory sets the base address and authorization.
        /// </summary>
        private static void AddClient<TService, TImplementation>(
                    this IServiceCollection services,
                    string clientName,
                    Func<HttpClient, IServiceProvider, TImplementation> clientCallback)
            where TService : class
            where TImplementation : class, TService
        {
            services.AddHttpClient<TService, TImplementation>(
                clientName, (httpClient, serviceProvider) =>
                {
                    var communicationContext = serviceProvider
                        .GetRequiredService<IOptions<CommunicationContext>>()
                        .Value;

                    TryToSetBaseAddress(httpClient, serviceProvider);

                    // With a null or empty token, no Authorization header is set, and requests
                    // from this client are sent without a bearer token.
                    if (string.IsNullOrEmpty(communicationContext.Token) == false)
                    {
                        httpClient.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", communicationContext.Token);
                    }

                    // The callback must return the concrete implementation; it receives the
                    // HttpClient already prepared with the default headers, base address and
                    // token.
                    return clientCallback(httpClient, serviceProvider);
                })
                .ConfigureHttpClient((serviceProvider, httpClient)  =>
                {
                    httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
                })
                .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
                {
                    // IHttpClientFactory pools primary handlers by client name, so this
                    // configuration applies when a handler for that name is built, not each time a
                    // client is created.
                    messageHandler.AddDefaultHttpMessageHandlerConfiguration(clientName, serviceProvider);
                });
        }


        /// <summary>
        /// Log entries use the ApplicationsClient category, whichever client is being built.
        /// </summary>
        private static void TryToSetBaseAddress(
                        HttpClient httpClient, IServiceProvider serviceProvider)
        {
            var communicationService = serviceProvider
                .GetRequiredService<ICommunicationService>();

            var logger = serviceProvider.GetRequiredService<ILogger<ApplicationsClient>>();

            var serverAddress = communicationService.GetServerAddress();
            // When no server address is known, BaseAddress stays unset, and requests with relative
            // URIs from that client fail until a client is created after the address is available.
            if (serverAddress != null)
            {
                httpClient.BaseAddress = serverAddress;
            }
            else
            {
                logger.LogDebug("Unable to establish BaseAddress property. " +
                    "Empty ServerHost value.");
            }
        }


        #endregion
    }
}
