/*
 * Registers the hub client and connection factories and the per-name connection configuration they
 * use. Each Configure call adds a transient IConfigureOptions that appends one action to the
 * HubConnectionFactoryOptions for a name. Calls therefore pile up in registration order instead of
 * replacing each other. The Defaults variants use the empty name, which HubConnectionFactory
 * applies before a connection's own name.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Communication.Protocols.SignalR;
using Lorronix.Communication.SignalR;
using Lorronix.Library.Core.Communication;
using Lorronix.Library.Core.Utilities;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static void AddHubClientFactory(this IServiceCollection services)
    {
        // TryAdd keeps any existing registration, so calling this again, or after another
        // IHubClientFactory was registered, changes nothing.
        services.TryAddSingleton<IHubClientFactory, HubClientFactory>();
    }

    public static void AddHubConnectionFactory(this IServiceCollection services)
    {
        // As above, TryAdd leaves an earlier registration in place.
        services.TryAddSingleton<IHubConnectionFactory, HubConnectionFactory>();

        // The default HTTP action resolves its services each time it runs, that is, whenever a
        // connection is configured. The culture header therefore carries the UI culture at that
        // moment.
        services.ConfigureHubConnectionHttpConnectionDefaults(static (serviceProvider, httpConnectionOptions) =>
        {
            var cultureInfoProvider = serviceProvider.GetRequiredService<ICultureInfoProvider>();
            var versionProvider = serviceProvider.GetRequiredService<IVersionProvider>();
            var communicationConfiguration = serviceProvider.GetRequiredService<IOptions<CommunicationConfiguration>>().Value;
            var hubClientOptions = serviceProvider.GetRequiredService<IOptions<HubClientOptions>>().Value;

            httpConnectionOptions.Headers.Add("Accept-Language", cultureInfoProvider.CurrentUICulture.Name);
            httpConnectionOptions.Headers.Add("X-Lorronix-Client-Id", communicationConfiguration.ClientId);

            var version = versionProvider.GetVersion();

            // The version header is sent only when a version is available.
            if (version != null)
            {
                httpConnectionOptions.Headers.Add("X-Lorronix-Version", version.ToString());
            }

            // Transports replace the library setting only when HubClientOptions sets them.
            if (hubClientOptions.Transports != null)
            {
                httpConnectionOptions.Transports = hubClientOptions.Transports.Value;
            }

            TryToSkipCertificateValidation(httpConnectionOptions, communicationConfiguration);
        });

        // Registers an empty default logging action, which adds no logging configuration.
        services.ConfigureHubConnectionLoggingDefaults(static (serviceProvider, loggingBuilder) =>
        {
        });
    }

    public static void ConfigureHubConnectionHttpConnectionDefaults(this IServiceCollection services, Action<IServiceProvider, HttpConnectionOptions> configureHttpConnection)
    {
        services.ConfigureHubConnectionHttpConnection(string.Empty, configureHttpConnection);
    }

    public static void ConfigureHubConnectionHttpConnection(this IServiceCollection services, string name, Action<IServiceProvider, HttpConnectionOptions> configureHttpConnection)
    {
        // The lambda's services parameter is the service provider that resolves the
        // IConfigureOptions. It is captured and passed to configureHttpConnection each time the
        // action runs. ConfigureNamedOptions applies only when the requested options name equals
        // name.
        services.AddTransient<IConfigureOptions<HubConnectionFactoryOptions>>(services => new ConfigureNamedOptions<HubConnectionFactoryOptions>(name, options => options.HttpConnectionOptionsActions.Add(httpConnectionOptions => configureHttpConnection(services, httpConnectionOptions))));
    }

    public static void ConfigureHubConnectionLoggingDefaults(this IServiceCollection services, Action<IServiceProvider, ILoggingBuilder> configureLogging)
    {
        services.ConfigureHubConnectionLogging(string.Empty, configureLogging);
    }

    public static void ConfigureHubConnectionLogging(this IServiceCollection services, string name, Action<IServiceProvider, ILoggingBuilder> configureLogging)
    {
        // Follows the same pattern as the HTTP variant, appending to LoggingBuilderActions
        // instead.
        services.AddTransient<IConfigureOptions<HubConnectionFactoryOptions>>(services => new ConfigureNamedOptions<HubConnectionFactoryOptions>(name, options => options.LoggingBuilderActions.Add(loggingBuilder => configureLogging(services, loggingBuilder))));
    }

    private static void TryToSkipCertificateValidation(HttpConnectionOptions options, CommunicationConfiguration communicationConfiguration)
    {
        if (communicationConfiguration.ValidateCertificate == false)
        {
            options.HttpMessageHandlerFactory = static messageHandler =>
            {
                if (IsRunningOnMono() == false)
                {
                    if (messageHandler is SocketsHttpHandler socketsHttpHandler)
                    {
                        socketsHttpHandler.SslOptions.RemoteCertificateValidationCallback = (_, _, _, _) => true;
                    }
                    else
                    {
                        (messageHandler as HttpClientHandler).ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
                    }
                }
                else
                {
                    (messageHandler as HttpClientHandler).ServerCertificateCustomValidationCallback = (msg, cert, chain, errors) => true;
                }

                return messageHandler;
            };

            // Apparently, we still need this line for ClientWebSockets even if we use HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
            options.WebSocketConfiguration = static webSocketOptions =>
            {
                webSocketOptions.RemoteCertificateValidationCallback = (_, _, _, _) => true;
            };
        }
    }

    /// <summary>
    /// Detects Mono by whether the Mono.Runtime type can be resolved.
    /// </summary>
    private static bool IsRunningOnMono() => Type.GetType("Mono.Runtime") != null;
}
