using Grpc.AspNetCore.Server;
using Keycloak.AuthServices.Authentication;
using Keycloak.AuthServices.Authorization;
using Keycloak.AuthServices.Common;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Networking.Protocols.Grpc.Server;
using Networking.Protocols.SignalR.Server;
using Networking.Serialization.Protobuf;
using ProtoBuf.Grpc.Server;
using System;
using System.Net.Http;
using Lorronix.Networking.Server;
using Lorronix.Networking.Server.Auth;
using Lorronix.Library.Core.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// Represents the extension methods to register the networking server in an <see cref="IServiceCollection"/>.
    /// </summary>
    public static class NetworkingServerServiceCollectionExtensions
    {
        /// <summary>
        /// Adds the gRPC server to the <see cref="IServiceCollection"/>.
        /// </summary>
        /// <param name="services">The <seealso cref="IServiceCollection"/> to check.</param>
        /// <param name="hostEnvironment">The current <seealso cref="IHostEnvironment"/>.</param>
        public static void AddServerGrpc(
            this IServiceCollection services,
            IHostEnvironment hostEnvironment)
        {
            // Authorization services are added here as well, so gRPC endpoints can carry policies
            // even when no Keycloak authorization is added.
            services.AddAuthorization();
            services.AddCodeFirstGrpc(options =>
            {
                // Detailed error messages reach clients only in the Development environment.
                options.EnableDetailedErrors = hostEnvironment.IsDevelopment();
            });

            services.AddGrpcServerProtocol();
        }

        /// <summary>
        /// Adds the SignalR server to the <see cref="IServiceCollection"/>.
        /// </summary>
        /// <param name="services">The <seealso cref="IServiceCollection"/> to check.</param>
        /// <param name="configuration">The current <seealso cref="IConfiguration"/>.</param>
        /// <param name="hostEnvironment">The current <seealso cref="IHostEnvironment"/>.</param>
        public static void AddServerSignalR(
            this IServiceCollection services,
            IConfiguration configuration,
            IHostEnvironment hostEnvironment)
        {
            services.AddSignalR(options =>
            {
                // As with gRPC, exception details go to clients only in Development.
                options.EnableDetailedErrors = hostEnvironment.IsDevelopment();

                // Filter
                options.AddFilter<NetworkingHubFilter>();
            });

            services.AddSignalRServerProtocol(configuration);
        }

        /// <summary>
        /// Adds the Lorronix network authentication to the <see cref="IServiceCollection"/>.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to check.</param>
        /// <param name="configuration">The current <seealso cref="IConfiguration"/>.</param>
        public static void AddLorronixKeycloakAuthentication(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddKeycloakWebApiAuthentication(
                (options, _) =>
                {
                    // Both authentication and authorization read the same "Keycloak" configuration
                    // section, so the two must stay aligned.
                    configuration.BindKeycloakOptions<KeycloakAuthenticationOptions>(options, "Keycloak");
                },
                ConfigureJwtBearerOptions,
                JwtBearerDefaults.AuthenticationScheme);
        }

        /// <summary>
        /// Adds the Lorronix network authorization policies to the <see cref="IServiceCollection"/>.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to check.</param>
        /// <param name="configuration">The current <seealso cref="IConfiguration"/>.</param>
        public static void AddLorronixKeycloakAuthorization(
            this IServiceCollection services,
            IConfiguration configuration)
        {
            services.AddKeycloakAuthorization(configuration, "Keycloak");
        }

        /// <summary>
        /// Builds the token backchannel handler from the same configuration as the named networking
        /// client, so metadata and key requests to the identity provider share its socket settings.
        /// </summary>
        internal static void ConfigureJwtBearerOptions(JwtBearerOptions options, IServiceProvider serviceProvider)
        {
            // A fresh handler is created on each call and handed to the options, which then hold
            // it for the life of those options.
            var httpHandler = new SocketsHttpHandler();
            httpHandler.AddDefaultSocketsHttpHandlerConfiguration(Constants.NetworkingClientName, serviceProvider);

            options.BackchannelHttpHandler = httpHandler;
            // Inbound JWT claim types are mapped to the System.Security.Claims names, so code that
            // reads claims must use the mapped names rather than the raw token names.
            options.MapInboundClaims = true; // use the System.Security.Claims mapping
        }
    }
}
