// Stand-in for Keycloak.AuthServices.Authorization (not served): the registration the hosts call.
// Policies are ASP.NET's own authorization over the bearer token's claims.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Keycloak.AuthServices.Authorization;

public static class KeycloakAuthorizationServiceCollectionExtensions
{
    public static IServiceCollection AddKeycloakAuthorization(this IServiceCollection services, IConfiguration configuration,
        string configSectionName = "Keycloak")
    {
        services.AddAuthorization();
        return services;
    }
}
