using Lorronix.Applications.Wpf.Dialogs.ViewModels;
using Lorronix.Applications.Wpf.Dialogs.Views;
using Lorronix.Applications.Wpf.Identity.ViewModels;
using Lorronix.Applications.Wpf.Identity.Views;
using Lorronix.Library.Wpf.Controls;


namespace Prism.Ioc;


public static class IContainerRegistryExtensions
{
    /// <summary>
    /// Transient types come from the configuration dialog namespace, except BusyDialog. Scoped
    /// types are never taken from exactly the identity menu namespace, nor from types without a
    /// namespace, because a null result is not false.
    /// </summary>
    public static void RegisterWpf(this IContainerRegistry containerRegistry)
    {
        // Register transients for navigation
        containerRegistry.RegisterTransientForNavigation<ConfigurationDialogContent, ConfigurationDialogContentViewModel>(type =>
            ApplicationsContainerRegistryExtensions.DefaultNamespaceRegisterPredicate(type, typeof(ConfigurationDialogContentViewModel).Namespace!) &&
            type != typeof(BusyDialog));

        // Register scoped for navigation
        containerRegistry.RegisterScopedForNavigation<IdentityMenu, IdentityMenuViewModel>(type =>
            ApplicationsContainerRegistryExtensions.DefaultNamespaceRegisterPredicate(type, typeof(IdentityMenuViewModel).Namespace!) &&
            type.Namespace?.Equals(typeof(IdentityMenuViewModel).Namespace, StringComparison.Ordinal) is false);
    }

    /// <summary>
    /// Registers the view for navigation, and as transient every type of the view model's assembly that the
    /// predicate accepts.
    /// </summary>
    public static void RegisterTransientForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, Func<Type, bool> predicate)
    {
        containerRegistry.RegisterForNavigation<TView, TViewModel>();
        containerRegistry.Register(typeof(TViewModel).Assembly, predicate);
    }

    /// <summary>
    /// Registers the view for navigation, and as scoped every type of the view model's assembly that the
    /// predicate accepts.
    /// </summary>
    public static void RegisterScopedForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, Func<Type, bool> predicate)
    {
        containerRegistry.RegisterForNavigation<TView, TViewModel>();
        foreach (var type in typeof(TViewModel).Assembly.GetTypes().Where(type => predicate(type) && !containerRegistry.IsRegistered(type)).ToArray())
        {
            containerRegistry.RegisterScoped(type, type);
        }
    }
}
