using System.Net.Http;
using Grpc.AspNetCore.Server;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Networking.Protocols.SignalR.Server;
using Lorronix.Networking.Server.Auth;
using Keycloak.AuthServices.Authentication;
using Keycloak.AuthServices.Authorization;
using Keycloak.AuthServices.Common;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Extension methods for setting up Lorronix Networking Grpc services in an <see cref="IServiceCollection" />.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds no identity authentication for authentication.
    /// </summary>
    /// <param name="services">Service collection.</param>
    public static void AddLorronixNoIdentityAuthentication(this IServiceCollection services)
    {
        // Registered under the handler's type name, so any scheme selection must use
        // nameof(NoIdentityAuthenticationHandler); no default scheme is set here.
        services.AddAuthentication()
            .AddScheme<NoIdentityAuthenticationOptions, NoIdentityAuthenticationHandler>(nameof(NoIdentityAuthenticationHandler), _ =>
            {
            });
    }

    /// <summary>
    /// Adds Keycloak authentication and authorization.
    /// </summary>
    /// <param name="services">The services.</param>
    /// <param name="configuration">The configuration.</param>
    /// <param name="hostEnvironment">The host environment.</param>
    public static void AddLorronixKeycloakAuthentication(this IServiceCollection services,
        IConfiguration configuration, IHostEnvironment hostEnvironment)
    {
        services.AddKeycloakWebApiAuthentication(configuration, options =>
        {
            // The backchannel handler carries the token-validation requests to the identity
            // provider, such as fetching its signing keys.
            var handler = new HttpClientHandler();

            // Every provider certificate is accepted only in Development; all other environments
            // keep normal certificate validation.
            if (hostEnvironment.IsDevelopment())
                handler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;

            options.BackchannelHttpHandler = handler;
        }, "Keycloak", "Bearer");
        // Authorization reads the same "Keycloak" configuration section as authentication, so both
        // stay bound to one provider.
        services.AddAuthorization().AddKeycloakAuthorization(configuration, "Keycloak");
    }

    /// <summary>
    /// Adds the named HTTP client for the Keycloak admin API of the configured realm.
    /// </summary>
    public static void AddLorronixKeycloakAdminClient(this IServiceCollection services, IConfiguration configuration)
    {
        var options = new KeycloakAuthenticationOptions();
        configuration.BindKeycloakOptions(options, "Keycloak");
        services.AddHttpClient("KeycloakAdminClient",
            client => client.BaseAddress = new Uri($"{options.AuthServerUrl.TrimEnd('/')}/admin/realms/{options.Realm}/"));
    }
}
