/*
 * Starts the player desktop application on a Prism host base. Main reads the environment name and
 * runs the app, the constructor parses the command-line options, and OnStartup checks for a single
 * instance before the base startup. The configuration, service, Prism type and shell overrides are
 * filled in from those options and from base members such as BasePath and fileSystem.
 * OnInitialized may shut the app down for an update. Otherwise it finishes base initialization,
 * ties the local server's stop to host shutdown and triggers navigation on the main window.
 */
using System.IO.Abstractions;
using System.Reflection;
using CommandLine;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Prism.Common;
using Prism.Ioc;
using Prism.Regions;
using Quartz;
using Lorronix.Applications.DeepLinking;
using Lorronix.Applications.Server;
using Lorronix.Applications.Updates;
using Lorronix.Applications.Wpf.Application;
using Lorronix.Applications.Wpf.Dialogs.ViewModels;
using Lorronix.Applications.Wpf.Identity.ViewModels;
using Lorronix.Applications.Wpf.Identity.Views;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Library.Wpf.Controls;
using Lorronix.Library.Wpf.Dialogs.ViewModels;
using Lorronix.Player.Application.ViewModels;
using Lorronix.Player.Application.Views;
using Lorronix.Player.Library;
using Lorronix.Player.Library.CommandLine;
using PlayerViews = Lorronix.Player.Library.Constants.Views;
using Lorronix.Player.Library.Wpf.Configuration;

namespace Lorronix.Player.Application;

/// <summary>
/// The Player's start: one instance (unless allowed on the command line), the update check behind the
/// splash screen, the services through their registration chains, then sign-in once the shell shows.
/// </summary>
public partial class App : LorronixPrismApplication
{
    /// <summary>
    /// Used both for the navigation registration and as the busy dialog name in the dialog options,
    /// so the two stay equal.
    /// </summary>
    private const string BusyDialogName = "BusyDialog";

    private readonly PlayerCommandLineOptions _commandLineOptions;

    /// <summary>
    /// The base keeps args, which ConfigureServices later reads through _args for deep linking.
    /// </summary>
    public App(string[] args, string environmentName) : base(args, environmentName)
    {
        // When parsing fails Value is null and a default options object is used, so bad arguments
        // do not stop startup.
        _commandLineOptions = Parser.Default.ParseArguments<PlayerCommandLineOptions>(args).Value ?? new PlayerCommandLineOptions();
    }

    /// <summary>
    /// Read in OnStartup, so it depends on the constructor having already parsed the arguments.
    /// </summary>
    protected override bool AllowMultipleInstances => _commandLineOptions.AllowMultipleInstances;

    [STAThread]
    public static void Main(string[] args)
    {
        // An unset DOTNET_ENVIRONMENT variable means Production.
        var environmentName = System.Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT") ?? Environments.Production;
        var app = new App(args, environmentName);
        // InitializeComponent loads the App's XAML resources before Run starts the message loop.
        app.InitializeComponent();
        // Run blocks until the application exits; WPF requires the STAThread attribute above for
        // its UI thread.
        app.Run();
    }

    protected override void OnStartup(System.Windows.StartupEventArgs e)
    {
        // The check runs before base.OnStartup, ahead of the rest of startup, and is skipped when
        // multiple instances are allowed.
        if (!AllowMultipleInstances)
        {
            CheckIfAlreadyRunning("Lorronix.Player");
        }

        base.OnStartup(e);
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterViews();
        containerRegistry.RegisterApplicationWpfViewModels();
        containerRegistry.Register(typeof(AboutViewModel).Assembly, typeof(AboutViewModel).Namespace!);

        // The keys come from the library's Views constants, and navigation requests must use the
        // same strings to reach these views.
        containerRegistry.RegisterForNavigation<Views.Sessions, SessionsViewModel>(PlayerViews.Sessions);
        containerRegistry.RegisterForNavigation<Views.Applications, ApplicationsViewModel>(PlayerViews.Applications);
        containerRegistry.RegisterForNavigation<Logout, LogoutViewModel>("LogoutViewName");
        containerRegistry.RegisterForNavigation<BusyDialog, BusyDialogViewModel>(BusyDialogName);

        // Dialogs are registered by name, and a dialog request whose name is not listed here
        // cannot be resolved.
        containerRegistry.RegisterDialog<About, AboutViewModel>(PlayerViews.About);
        containerRegistry.RegisterDialog<Changelog, ChangelogViewModel>(PlayerViews.Changelog);
        containerRegistry.RegisterDialog<JoinSessionDialog, JoinSessionDialogViewModel>(PlayerViews.JoinSession);
        containerRegistry.RegisterDialog<SelectSessionModeDialog, SelectSessionModeDialogViewModel>(PlayerViews.SelectSessionMode);
        // Registered under a literal name rather than a PlayerViews constant, so callers must
        // repeat the same string.
        containerRegistry.RegisterDialog<PlayForm, PlayFormViewModel>("PlayOptionsDialog");
        // This name must match the DialogContentName given to AddDialogs in ConfigureServices.
        containerRegistry.RegisterDialog<Lorronix.Applications.Wpf.Dialogs.Views.DialogContent, DialogContentViewModel>("MessageDialogViewName");
        // ExceptionOptions and ConfigurationOptions (appsettings.json) name these two dialogs.
        containerRegistry.RegisterDialog<ExceptionDialogContent, ExceptionDialogContentViewModel>(PlayerViews.ExceptionDialogContent);
        containerRegistry.RegisterDialog<PlayerConfigurationDialogContent, ConfigurationDialogContentViewModel>(PlayerViews.ConfigurationDialogContent);
    }

    /// <summary>
    /// The main window is resolved from the container, so its constructor dependencies come from
    /// the registrations in this class.
    /// </summary>
    protected override System.Windows.DependencyObject CreateShell() => Container.Resolve<MainWindow>();

    protected override void ConfigureAppConfiguration(HostBuilderContext hostBuilderContext, IConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.SetBasePath(BasePath);
        // A missing user configuration path is passed as an empty string. The two lambdas read the
        // user data and application data paths from the configuration being built, and the user
        // settings file name goes in the final list.
        configurationBuilder.SetupLorronixFiles(_commandLineOptions.ConfigurationPath, _commandLineOptions.UserConfigurationPath ?? string.Empty,
            environmentVariableProvider, path => new PhysicalFileProvider(path), fileSystem, Assembly.GetExecutingAssembly().GetName().Version!,
            configuration => configuration["Configuration:UserDataPath"]!, configuration => configuration["Configuration:ApplicationDataPath"]!,
            [(UserSettingsFileName, true)]);
    }

    protected override void ConfigureServices(HostBuilderContext hostBuilderContext, IServiceCollection services)
    {
        var configuration = hostBuilderContext.Configuration;

        // Base services
        services.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);
        // One provider instance serves both the environment and environment-variable interfaces.
        services.AddSingleton<IEnvironmentProvider>(systemEnvironmentProvider);
        services.AddSingleton<IEnvironmentVariableProvider>(systemEnvironmentProvider);
        services.AddSingleton<IFileSystem>(fileSystem);
        // The parsed command-line options become injectable as IOptions, so services see the same
        // values the App uses.
        services.AddSingleton(Options.Create(_commandLineOptions));
        // A machine name given on the command line overrides the system's machine name.
        services.AddEnvironment(_commandLineOptions.MachineName ?? System.Environment.MachineName, BasePath);
        services.AddVersionProvider();
        services.AddCultureInfoProvider();
        services.AddProgressFactory();
        services.AddWebProxyService();
        services.AddSerialization();
        services.AddCommunicationConfiguration(configuration);
        services.AddApplicationLocaleOptions(configuration);
        services.AddProcessIntegration();
        services.AddCache(configuration);
        services.AddBrowserLauncher();
        services.AddExceptionsConfiguration();
        services.AddHealthCheckConfiguration(configuration);
        services.AddQuartz();
        services.AddQuartzHostedService();

        // Files, metadata and content
        services.AddFiles(configuration);
        services.AddUserSettings();
        services.AddIdentityUserConfiguration(configuration);
        services.AddApplicationFilesConfiguration();
        services.AddApplicationsFiles(configuration);
        services.AddScenesFiles(configuration);
        services.AddMetadataSerialization();
        services.AddApplicationsMetadata();
        services.AddApplicationsEntryPointResolver();
        services.AddScenesMetadata();
        services.AddContentEncryption();
        services.AddApplicationsContentEncryption();
        services.AddScenesValidation();
        services.AddScenesNativeAssemblies();
        services.AddApplicationsValidation();
        services.AddScenesContent();
        services.AddApplicationsContent();

        // Identity and cloud content
        services.AddIdentity(configuration);
        services.AddNextcloud(configuration);
        services.AddContentApplications();
        services.AddApplicationsProvider(configuration);
        services.AddApplicationsEncryptionKeyProvider();

        // Applications (004)
        services.AddApplicationBrand();
        services.AddApplicationBrandConfiguration(configuration);
        services.AddApplicationCache();
        services.AddCommonApplicationProviders();
        services.AddNextcloudApplicationsProviderBackend(configuration);
        services.AddApplicationHistory();
        services.AddApplicationUserConfiguration(configuration);
        services.AddApplicationProcessor();
        services.AddApplicationSupportChecker(configuration);
        services.AddApplicationUpdater(configuration);
        services.AddApplicationUpdatesConfiguration(configuration);
        services.AddApplicationsDownloader();
        services.AddApplicationsDownloaderJobs();
        services.AddJobs();
        services.AddJobQueueConfiguration(configuration);
        services.AddDeepLinking();
        services.AddDeepLinkingConfiguration(configuration);
        // Options configuration runs in registration order, so this Args assignment comes after
        // whatever AddDeepLinkingConfiguration sets.
        services.Configure<DeepLinkingOptions>(options => options.Args = _args);
        services.AddContentAccountValidator();
        services.AddIdentityAccountValidator();
        services.AddIdentityTokenStorage();
        services.AddNetworkingHealthCheckService(configuration);
        services.AddLocalization(configuration);
        services.ConfigureChangelogServices(configuration);
        services.AddStorageConfiguration(configuration);
        services.AddLoadableImageServices();
        services.AddLorronixHttpResilientClients();
        services.AddConfigurationService<PlayerConfigurationService>(configuration);

        // Sessions
        services.AddSessions(configuration);
        services.AddPlayerSessions(configuration);
        services.AddSessionApplications();
        services.AddSessionScenes();

        // Player library (005), its WPF services (030) and the local server (043)
        services.AddPlayerConfiguration(configuration);
        services.AddPlayerCommunicationConfiguration(configuration);
        services.AddUserConfiguration(configuration);
        services.AddAboutConfiguration(configuration);
        services.AddPlayerLibraryServices();
        services.AddUnrealSessionIndexDataProcessor();
        services.AddPlayerLibraryWpfServices();
        services.AddApplicationsService();
        services.AddScenesService();
        // Registers the local server and IServerLauncherService, which the ApplicationStopped hook
        // in OnInitialized resolves to stop it.
        services.AddPlayerServer(configuration);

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
        services.AddEncryptedUserSettingsService();
        services.AddIdentityMenu(configuration);
        services.AddStorage();
        services.AddWebView(configuration);
        services.AddApplicationWpfViewModelValidators();
    }

    protected override async void OnInitialized()
    {
        // The update check runs only when updates are enabled, because the && skips it otherwise.
        // A true result shuts the app down before base.OnInitialized runs.
        if (Container.Resolve<IOptions<ApplicationUpdatesConfiguration>>().Value.Enabled && await CheckUpdates(CancellationToken.None))
        {
            // Shutdown returns control here, so the return keeps the rest of initialization from
            // running.
            Shutdown();
            return;
        }

        // Base initialization comes before the server-stop hook and the navigation call below,
        // which resolve services from the container and use MainWindow.
        base.OnInitialized();

        // The local server is stopped once the hosted services (which leave the session and close
        // the launched applications) have stopped.
        Container.Resolve<IHostApplicationLifetime>().ApplicationStopped.Register(() =>
            Container.Resolve<IServerLauncherService>().Stop(CancellationToken.None).GetAwaiter().GetResult());

        // Sign-in starts once the shell shows.
        MvvmHelpers.ViewAndViewModelAction<INavigationAware>(MainWindow, navigationAware => navigationAware.OnNavigatedTo(null!));
    }
}
