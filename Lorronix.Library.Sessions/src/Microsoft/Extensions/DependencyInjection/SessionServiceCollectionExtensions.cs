/*
 * Registers the session feature in the dependency-injection container: the session services, a
 * mapper, option bindings with start-up validation, two named HTTP clients with transient typed
 * wrappers, and the notification hub client. AddSessions is the entry point and calls the private
 * and internal helpers, while AddSessionModeService is a separate entry point bound to a section
 * the caller chooses. Both HTTP clients take their base address from ISessionBaseAddressProvider,
 * which reads the validated "Session" options. The hub connection takes its token and session id
 * from the shared SessionContext options instance. The bearer token for the sessions client comes
 * from the identity context each time the factory configures a client, not at registration time.
 */
using CommunityToolkit.Mvvm.Messaging;
using FluentResults;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Lorronix.Communication.Constants;
using Lorronix.Library.Core.Extensions;
using Lorronix.Library.Identity.Identity;
using Lorronix.Library.Sessions;
using Lorronix.Library.Sessions.Clients;
using Lorronix.Library.Sessions.Configuration;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Mappers;
using Lorronix.Library.Sessions.Messages;
using Lorronix.Library.Sessions.Services;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class SessionServiceCollectionExtensions
    {

        public static void AddSessions(this IServiceCollection services, IConfiguration configuration)
        {

            // These five services are singletons, so one instance exists per container and the
            // consumer's session and connection-count state is shared by everything that resolves
            // it.
            services.AddSingleton<ISessionContentValidationService, SessionContentValidationService>();
            services.AddSingleton<ISessionConsumerService, SessionConsumerService>();
            services.AddSingleton<ISessionBaseAddressProvider, SessionBaseAddressProvider>();
            services.AddSingleton<ISessionHubBaseAddressProvider, SessionHubBaseAddressProvider>();
            services.AddSingleton<ISessionService, SessionService>();

            services.AddSessionMapper();

            // The no-op configure registers SessionContext, so IOptions<SessionContext> resolves
            // to one initially empty instance that the hub connection setup reads SessionId and
            // Token from.
            services.Configure<SessionContext>(_ => { });
            services.AddSessionCommunicationOptions();

            // Besides the HTTP client, this binds and validates the "Session" section, which the
            // base address provider registered above reads.
            services.AddSessionClient(configuration);
            services.AddSessionTokenClient();
            services.AddSessionNotificationsClient();
            services.ConfigureSessionHubConnection();
        }

        /// <summary>
        /// Binds SessionModeUserSettings to the given section and registers ISessionModeService as
        /// a singleton built by a factory, so the section name can be handed to the service along
        /// with the settings and the user settings writer.
        /// </summary>
        public static void AddSessionModeService(this IServiceCollection services, IConfiguration configuration, string configurationSection)
        {
            // Binding configuration
            services.Configure<SessionModeUserSettings>(configuration.GetSection(configurationSection));           

            services.AddSingleton<ISessionModeService>(provider =>
            {
                var settings = provider.GetRequiredService<Microsoft.Extensions.Options.IOptions<SessionModeUserSettings>>();
                var writerService = provider.GetRequiredService<Lorronix.Library.File.UserSettings.IUserSettingsWriterService>();

                return new SessionModeService(settings, writerService, configurationSection);
            });
        }      

        /// <summary>
        /// Configures the hub connection named "SessionsHubClient" so that each connection built
        /// for it carries the session token and the session id header.
        /// </summary>
        internal static void ConfigureSessionHubConnection(this IServiceCollection services)
        {
            services.ConfigureHubConnectionHttpConnection("SessionsHubClient", (serviceProvider, httpConnectionOptions) =>
            {
                var sessionContext = serviceProvider.GetRequiredService<Microsoft.Extensions.Options.IOptions<SessionContext>>().Value;

                // The lambda reads Token each time the provider is invoked, so a token stored in
                // the context after this setup is still used.
                httpConnectionOptions.AccessTokenProvider = () => Task.FromResult(sessionContext.Token);
                // The session id is copied into the header when this callback runs, so it reflects
                // SessionId at that moment and not later changes.
                httpConnectionOptions.Headers.Add("X-Lorronix-SessionId", sessionContext.SessionId);
            });
        }

        private static void AddSessionCommunicationOptions(this IServiceCollection services)
        {
            services.Configure<SessionCommunicationOptions>(_ =>
            {
            });
            services.AddSingleton<Microsoft.Extensions.Options.IValidateOptions<SessionCommunicationOptions>, ValidateSessionCommunicationOptions>();

            // Validation runs when the host starts, so invalid communication options stop start-up
            // instead of failing on first use.
            services
                .AddOptionsWithValidateOnStart<SessionCommunicationOptions, ValidateSessionCommunicationOptions>();

            // Post-configure actions run after all Configure actions, so for the default-named
            // options AccessTokenProvider ends up reading the identity context's access token
            // whatever was set before.
            services.AddSingleton<Microsoft.Extensions.Options.IPostConfigureOptions<SessionCommunicationOptions>>(_ => new Microsoft.Extensions.Options.PostConfigureOptions<SessionCommunicationOptions>(
                Microsoft.Extensions.Options.Options.DefaultName,
                options =>
                {
                    // The provider receives a service provider when it is called, so the token is
                    // looked up at that time rather than captured here.
                    options.AccessTokenProvider = serviceProvider =>
                        serviceProvider.GetRequiredService<Microsoft.Extensions.Options.IOptions<Lorronix.Library.Identity.IdentityContext>>().Value.AccessToken;
                }));
        }

        private static void AddSessionClient(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSessionConfiguration(configuration);

            services.AddHttpClient("SessionsHttpClient")
                .ConfigureHttpClient((serviceProvider, httpClient) =>
                {
                    var communicationOptions =
                        serviceProvider.GetRequiredService<Microsoft.Extensions.Options.IOptions<SessionCommunicationOptions>>().Value;
                    var sessionBaseAddressProvider = serviceProvider
                        .GetRequiredService<ISessionBaseAddressProvider>();

                    // The base address comes from the Url of the bound "Session" options.
                    httpClient.BaseAddress = sessionBaseAddressProvider.Get();

                    var accessToken = communicationOptions.AccessTokenProvider?.Invoke(serviceProvider);

                    // A null provider or a null or empty token leaves the Authorization header
                    // unset, so no empty Bearer value is ever sent.
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        httpClient.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", accessToken);
                    }

                    httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
                })
                .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
                {
                    messageHandler.AddDefaultHttpMessageHandlerConfiguration("SessionsHttpClient", serviceProvider);
                });

            // Transient: each resolution asks the factory for a new HttpClient, and the factory
            // runs the configure callback above at that point, picking up the current access
            // token.
            services.AddTransient<ISessionsClient>(serviceProvider =>
            {
                var httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
                var jsonSerializerOptions =
                    serviceProvider.GetRequiredService<Microsoft.Extensions.Options.IOptions<JsonSerializerOptions>>()
                        .Value;

                return new SessionsClient(httpClientFactory.CreateClient("SessionsHttpClient"), jsonSerializerOptions)
                {
                    ReadResponseAsString = true
                };
            });
        }

        /// <summary>
        /// Binds the "Session" section to SessionServiceOptions and validates it on start;
        /// SessionBaseAddressProvider reads its Url.
        /// </summary>
        internal static void AddSessionConfiguration(this IServiceCollection services, IConfiguration configuration)
        {
            services.Configure<SessionServiceOptions>(configuration.GetSection("Session"));
            services.AddSingleton<Microsoft.Extensions.Options.IValidateOptions<SessionServiceOptions>, ValidateSessionServiceOptions>();

            services
                .AddOptionsWithValidateOnStart<SessionServiceOptions, ValidateSessionServiceOptions>();
        }

        /// <summary>
        /// Uses the same base address and default headers as the sessions client, but this callback
        /// attaches no bearer token.
        /// </summary>
        private static void AddSessionTokenClient(this IServiceCollection services)
        {
            services.AddHttpClient("SessionsTokenHttpClient")
                .ConfigureHttpClient((serviceProvider, httpClient) =>
                {
                    var sessionBaseAddressProvider = serviceProvider.GetRequiredService<ISessionBaseAddressProvider>();
                    httpClient.BaseAddress = sessionBaseAddressProvider.Get();

                    httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
                })
                .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
                {
                    messageHandler.AddDefaultHttpMessageHandlerConfiguration("SessionsTokenHttpClient", serviceProvider);
                });

            services.AddTransient<ITokenClient>(serviceProvider =>
            {
                var httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
                var jsonSerializerOptions =
                    serviceProvider.GetRequiredService<Microsoft.Extensions.Options.IOptions<JsonSerializerOptions>>()
                        .Value;

                return new TokenClient(httpClientFactory.CreateClient("SessionsTokenHttpClient"), jsonSerializerOptions)
                {
                    ReadResponseAsString = true
                };
            });
        }

        /// <summary>
        /// Registers the hub connection and hub client factories before the singleton notification
        /// client that uses them.
        /// </summary>
        internal static void AddSessionNotificationsClient(this IServiceCollection services)
        {
            services.AddHubConnectionFactory();
            services.AddHubClientFactory();
            services.AddSingleton<ISessionNotificationClient, SessionNotificationClient>();
        }

        private static void AddSessionMapper(this IServiceCollection services)
        {
            services.AddSingleton<SessionMapper>();
        }
    }
}
