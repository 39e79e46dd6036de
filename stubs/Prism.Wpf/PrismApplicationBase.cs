// Stand-in for Prism.Wpf (not served): the application base that builds the container, registers the Prism services and shows the shell.
using System.Windows;
using System.Windows.Markup;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]

namespace Prism;

public abstract class PrismApplicationBase : Application
{
    private IContainerExtension _containerExtension = null!;

    public IContainerProvider Container => _containerExtension;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        Initialize();
    }

    protected virtual void Initialize()
    {
        _containerExtension = CreateContainerExtension();
        ContainerLocator.SetContainerExtension(_containerExtension);
        RegisterRequiredTypes(_containerExtension);
        RegisterTypes(_containerExtension);
        _containerExtension.FinalizeExtension();

        var shell = CreateShell();
        if (shell is Window window)
        {
            MainWindow = window;
        }

        OnInitialized();
    }

    protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton(typeof(IRegionManager), typeof(RegionManager));
        containerRegistry.RegisterSingleton(typeof(IDialogService), typeof(DialogService));
        containerRegistry.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
    }

    protected virtual void OnInitialized() => MainWindow?.Show();

    protected abstract IContainerExtension CreateContainerExtension();

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected abstract DependencyObject CreateShell();
}
