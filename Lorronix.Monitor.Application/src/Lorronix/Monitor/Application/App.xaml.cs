using System.IO.Abstractions;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Prism.Common;
using Prism.Ioc;
using Prism.Regions;
using Lorronix.Applications.Application;
using Lorronix.Applications.Wpf.Application;
using Lorronix.Applications.Wpf.Dialogs.ViewModels;
using Lorronix.Applications.Wpf.Dialogs.Views;
using Lorronix.Library.Wpf.Controls;
using Lorronix.Library.Wpf.Dialogs.ViewModels;
using Lorronix.Monitor.Application.Battery;
using Lorronix.Monitor.Application.ViewModels;
using Lorronix.Monitor.Application.Views;
using Lorronix.Monitor.Library;
using Lorronix.Monitor.Library.Battery;
using Lorronix.Monitor.Library.Bootstrap;
using Lorronix.Monitor.Library.CommandLine;
using Lorronix.Monitor.Library.Configuration;

namespace Lorronix.Monitor.Application;

/// <summary>
/// The Monitor's start: one instance (unless allowed on the command line), the services through their
/// registration chains, then the application service (content view, connection to the control server,
/// update check) once the shell shows.
/// </summary>
public partial class App : LorronixPrismApplication
{
    /// <summary>
    /// Used both as the navigation name and as the BusyDialogName dialog option, so the two stay in
    /// step.
    /// </summary>
    private const string BusyDialogName = "BusyDialog";

    private readonly MonitorCommandLineOptions _commandLineOptions;

    /// <summary>
    /// Parsed once here and read later by AllowMultipleInstances and ConfigureAppConfiguration.
    /// </summary>
    public App(string[] args, string environmentName) : base(args, environmentName)
    {
        _commandLineOptions = MonitorCommandLineOptions.Parse(args);
    }

    protected override bool AllowMultipleInstances => _commandLineOptions.AllowMultipleInstances;

    [STAThread]
    public static void Main(string[] args)
    {
        // Without DOTNET_ENVIRONMENT set, the Production environment is used.
        var environmentName = System.Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT") ?? Environments.Production;
        var app = new App(args, environmentName);
        app.InitializeComponent();
        app.Run();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        // The single-instance check runs before base.OnStartup, so it comes ahead of anything the
        // base startup begins.
        if (!AllowMultipleInstances)
        {
            CheckIfAlreadyRunning("Lorronix.Monitor");
        }

        base.OnStartup(e);
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterWpf();
        containerRegistry.RegisterForNavigation<Views.Content, ContentViewModel>(Constants.Views.Content);
        containerRegistry.RegisterForNavigation<BusyDialog, BusyDialogViewModel>(BusyDialogName);
        containerRegistry.RegisterDialog<ConfigurationDialogContent, ConfigurationDialogContentViewModel>(Constants.Views.ConfigurationDialogContent);
        containerRegistry.RegisterDialog<ExceptionDialogContent, ExceptionDialogContentViewModel>(Constants.Views.ExceptionDialogContent);
        // "MessageDialogViewName" must match DialogContentName in AddDialogs below, or message
        // dialogs are looked up under a name nobody registered.
        containerRegistry.RegisterDialog<DialogContent, DialogContentViewModel>("MessageDialogViewName");
    }

    protected override DependencyObject CreateShell() => Container.Resolve<MainWindow>();

    protected override void ConfigureAppConfiguration(HostBuilderContext hostBuilderContext, IConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.SetBasePath(BasePath);
        // A missing user configuration path is passed as an empty string.
        configurationBuilder.SetupLorronixFiles(_commandLineOptions.ConfigurationPath, _commandLineOptions.UserConfigurationPath ?? string.Empty,
            environmentVariableProvider, path => new PhysicalFileProvider(path), fileSystem, Assembly.GetExecutingAssembly().GetName().Version!,
            configuration => MonitorOptionsProvider.GetMonitorOptions(configuration).UserDataPath,
            configuration => MonitorOptionsProvider.GetMonitorOptions(configuration).ApplicationDataPath,
            [(UserSettingsFileName, true)]);
    }

    protected override void ConfigureServices(HostBuilderContext hostBuilderContext, IServiceCollection services)
    {
        var configuration = hostBuilderContext.Configuration;

        // The shared default messenger is registered, so code sending through
        // WeakReferenceMessenger.Default reaches the same recipients as injected users.
        services.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);
        // One provider instance serves both the environment and the environment-variable
        // interfaces.
        services.AddSingleton<IEnvironmentProvider>(systemEnvironmentProvider);
        services.AddSingleton<IEnvironmentVariableProvider>(systemEnvironmentProvider);
        services.AddSingleton<IFileSystem>(fileSystem);
        services.AddSingleton<IBatteryInfoProvider, BatteryInfoProvider>();

        // The Monitor library (054) with the parts it runs on (044, 040, 034, 004, 045, 056, 007)
        services.AddMonitor(configuration, _commandLineOptions);
        services.AddApplicationLocaleOptions(configuration);
        services.AddLocalization(configuration);
        services.AddExceptionsConfiguration();
        services.AddMonitorLibraryWpfServices(configuration);

        // WPF application framework (017)
        services.AddApplicationExit();
        services.AddApplicationDispatcher();
        services.AddApplicationRestart();
        services.AddDialogs(options =>
        {
            options.BusyRegionName = RegionNames.BusyRegion;
            options.BusyDialogName = BusyDialogName;
            options.DialogContentName = "MessageDialogViewName";
        });
        services.AddExceptionService();
    }

    /// <summary>
    /// As an async void override, OnInitialized returns to the framework at the first await, and
    /// nothing waits for Start.
    /// </summary>
    protected override async void OnInitialized()
    {
        // Process-wide setting, applied before base.OnInitialized, which in Prism shows the shell
        // window.
        if (!Container.Resolve<IOptions<MonitorOptions>>().Value.EnableHardwareAcceleration)
        {
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
        }

        base.OnInitialized();

        // The shell is not navigated to, so its view model (the development key to toggle the
        // networking server) is told here.
        MvvmHelpers.ViewAndViewModelAction<INavigationAware>(MainWindow, navigationAware => navigationAware.OnNavigatedTo(null!));
        // Starts only after the shell is shown and its view model notified; CancellationToken.None
        // means this start is never cancelled from here.
        await Container.Resolve<IApplicationService>().Start(CancellationToken.None);
    }
}
