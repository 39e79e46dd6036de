using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Lorronix.Player.Application.Views;

namespace Prism.Ioc;

/// <summary>
/// Provides extension methods for registering application services and views with a Prism dependency injection container.
/// </summary>
/// <remarks>This static class extends the <see cref="IContainerRegistry"/> interface to simplify registration of
/// common application components, such as views and dialog services, required for the Prism infrastructure. Use these
/// extension methods to streamline dependency registration during application startup.</remarks>
public static class IContainerRegistryExtensions
{
    /// <summary>
    /// Registers required views in entire project with container management system
    /// </summary>
    public static void RegisterViews(this IContainerRegistry containerRegistry)
    {
        // Registration is scoped by the namespace of About, so views placed in any other namespace
        // of this assembly are not registered.
        containerRegistry.Register(typeof(About).Assembly, typeof(About).Namespace);
    }
}
