using Lorronix.Applications.Application;
using Lorronix.Player.Library.Wpf.Bootstrap;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Contains extension methods for <see cref="IServiceCollection"/>.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds the player library WPF services to the <see cref="IServiceCollection"/>.
    /// </summary>
    /// <param name="services">The <see cref="IServiceCollection"/> service collection.</param>
    public static void AddPlayerLibraryWpfServices(this IServiceCollection services)
    {
        // Registered as a singleton, so every consumer of IApplicationService shares one
        // PlayerApplicationService for the lifetime of the container.
        services.AddSingleton<IApplicationService, PlayerApplicationService>();
        services.AddSingleton<Lorronix.Applications.Changelog.IChangelogService, Lorronix.Player.Library.Wpf.Changelog.PlayerChangelogService>();
    }

    /// <summary>
    /// Adds the applications services to the <see cref="IServiceCollection"/>.
    /// </summary>
    /// <param name="services">The <see cref="IServiceCollection"/> service collection.</param>
    public static void AddApplicationsService(this IServiceCollection services)
    {
        // Registers the session-backed implementation; a later registration of the same interface
        // would take precedence when a single service is resolved.
        services.AddSingleton<Lorronix.Library.Services.Applications.Communication.IApplicationsService, Lorronix.Player.Library.Wpf.Applications.SessionApplicationsService>();
    }

    /// <summary>
    /// Adds the scenes services to the <see cref="IServiceCollection"/>.
    /// </summary>
    /// <param name="services">The <see cref="IServiceCollection"/> service collection.</param>
    public static void AddScenesService(this IServiceCollection services)
    {
        // Singleton matters here because the service registers itself with the messenger in its
        // constructor.
        services.AddSingleton<Lorronix.Library.Services.Scenes.Communication.IScenesService, Lorronix.Player.Library.Wpf.Scenes.SessionScenesService>();
    }
}
