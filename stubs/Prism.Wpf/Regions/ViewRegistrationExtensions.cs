// Stand-in for Prism.Wpf (not served): registers views for region navigation and as dialogs, under a name, with their view models.
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism.Ioc;

public static class ViewRegistrationExtensions
{
    /// <summary>The name defaults to the view's class name.</summary>
    public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string? name = null) =>
        RegionManager.RegisterNavigationTarget(name ?? typeof(TView).Name, RegisterView<TView, TViewModel>(containerRegistry));

    public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry, string? name = null)
        where TViewModel : IDialogAware =>
        DialogService.Register(name ?? typeof(TView).Name, RegisterView<TView, TViewModel>(containerRegistry));

    private static Type RegisterView<TView, TViewModel>(IContainerRegistry containerRegistry)
    {
        foreach (var type in new[] { typeof(TView), typeof(TViewModel) })
        {
            if (!containerRegistry.IsRegistered(type))
            {
                containerRegistry.Register(type);
            }
        }

        ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
        return typeof(TView);
    }
}
