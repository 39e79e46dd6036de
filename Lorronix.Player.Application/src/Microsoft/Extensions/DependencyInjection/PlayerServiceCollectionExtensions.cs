using Microsoft.Extensions.Configuration;
using Lorronix.Applications;
using Lorronix.Applications.Configuration;
using Lorronix.Player.Application.Mappers;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Manages dependency container for application services and configurations
/// </summary>
public static class PlayerServiceCollectionExtensions
{
    /// <summary>
    /// Adds session services and configurations to the collection of services
    /// </summary>
    public static void AddPlayerSessions(this IServiceCollection services, IConfiguration configuration)
    {
        // The section name must match the key in the configuration file; a renamed section would
        // leave the session mode settings unbound rather than fail here.
        services.AddSessionModeService(configuration, "SessionsConfiguration");

        // One mapper instance is shared for the whole application lifetime, so it must hold no
        // per-session state.
        services.AddSingleton<PlayerSessionMapper>();
    }
}
