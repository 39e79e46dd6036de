using Microsoft.Extensions.Configuration;
using Lorronix.Library.Identity.UserSettings.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Library.Identity.UserSettings;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Extension methods for configuring services in the dependency injection container.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds and configures the identity user options to the service collection using the specified configuration section.
    /// </summary>
    /// <param name="services">The service collection to add the services to.</param>
    /// <param name="configuration">The configuration instance containing the options.</param>
    public static void AddIdentityUserConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // Retrieve the configuration section that contains the given option settings, and apply the configuration over 
        // a new instance of type 'TOptions'. All the properties will be described on that instance.
        services.Configure<IdentityUserOptions>(configuration.GetSection(Constants.IdentityUserConfigurationSectionName));
    }
}
