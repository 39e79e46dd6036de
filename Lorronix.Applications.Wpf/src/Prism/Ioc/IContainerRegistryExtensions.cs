/*
 * Registers the WPF view models with the Prism container, one call per marker type. Each call
 * takes the marker's assembly and registers the types that
 * ApplicationsContainerRegistryExtensions.DefaultNamespaceRegisterPredicate accepts for that
 * marker's namespace. Adding a view model in a new namespace needs a new marker line here.
 */
using Prism.Ioc;
using Lorronix.Applications.Wpf.Dialogs.ViewModels;
using Lorronix.Applications.Wpf.Downloads.ViewModels;
using Lorronix.Applications.Wpf.HealthCheck.ViewModels;
using Lorronix.Applications.Wpf.Identity.ViewModels;
using Lorronix.Applications.Wpf.Localization.ViewModels;
using Lorronix.Applications.Wpf.ViewModels;

namespace Prism.Ioc;

/// <summary>
/// The <see cref="IContainerRegistry"/> extensions.
/// </summary>
public static class IContainerRegistryExtensions
{
    /// <summary>
    /// Registers the WPF view models.
    /// </summary>
    /// <param name="containerRegistry">
    /// The container registry.
    /// </param>
    public static void RegisterApplicationWpfViewModels(this IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterApplicationWpfViewModels(typeof(ConfigurationDialogContentViewModel));
        containerRegistry.RegisterApplicationWpfViewModels(typeof (IdentityMenuViewModel));
        containerRegistry.RegisterApplicationWpfViewModels(typeof(NetworkingHealthCheckInformationViewModel));
        containerRegistry.RegisterApplicationWpfViewModels(typeof(LocalizationWidgetViewModel));
        containerRegistry.RegisterApplicationWpfViewModels(typeof(ApplicationViewModel));
        containerRegistry.RegisterApplicationWpfViewModels(typeof(JoinSessionDialogViewModel));
        containerRegistry.RegisterApplicationWpfViewModels(typeof(DownloadsMenuViewModel));
    }

    /// <summary>
    /// The marker type is never registered for itself; it only supplies the assembly to scan and
    /// the namespace to filter on.
    /// </summary>
    private static void RegisterApplicationWpfViewModels(this IContainerRegistry containerRegistry, Type type)
    {
        // The null-forgiving operator assumes every marker type is declared inside a namespace.
        containerRegistry.Register(
            type.Assembly,
            t => ApplicationsContainerRegistryExtensions.DefaultNamespaceRegisterPredicate(t, type.Namespace!));
    }
}
