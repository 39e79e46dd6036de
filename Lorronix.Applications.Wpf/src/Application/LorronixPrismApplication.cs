using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Net.Sockets;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Mvvm.UI;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Logging;
using Prism;
using Prism.Ioc;
using Radzen;
using Lorronix.Applications.Application;
using Lorronix.Applications.Application.Events;
using Lorronix.Applications.Errors;
using Lorronix.Applications.Wpf.Binding;
using Lorronix.Applications.Wpf.Bootstrap;
using Lorronix.Applications.Wpf.Host;
using Lorronix.Library.Errors;
using Lorronix.Library.Wpf.Utilities;
using IContainerExtension = Prism.Ioc.IContainerExtension;
using IContainerProvider = Prism.Ioc.IContainerProvider;

namespace Lorronix.Applications.Wpf.Application;

/// <summary>
/// Provides a base class for Prism-enabled WPF applications with integrated dependency injection and configuration support.
/// </summary>
/// <remarks>
/// This abstract class extends PrismApplicationBase to bridge the gap between Prism and Microsoft.Extensions.DependencyInjection.
/// It implements lazy container initialization to work with Prism's startup model while preserving the familiar
/// ConfigureServices pattern from other Microsoft-hosted applications.
/// The class automatically configures logging, dependency injection, and the application host before Prism services are available,
/// making it easy to migrate existing applications or use both frameworks together.
/// </remarks>
public abstract class LorronixPrismApplication : PrismApplicationBase
{
    protected const string UserSettingsFileName = "usersettings.json";
    protected static readonly SystemEnvironmentProvider systemEnvironmentProvider = new();

    private LorronixContainerExtension? _lorronixContainerExtension;
    protected readonly IFileSystem fileSystem;
    protected readonly IEnvironmentProvider environmentProvider;
    protected readonly IEnvironmentVariableProvider environmentVariableProvider;

    /// <summary>
    /// Application logger for lifecycle events and error handling.
    /// </summary>
    protected readonly ILogger logger;
    private bool _isInitialized;
    private Mutex? _firstInstanceMutex;
    protected bool _applicationIsClosing;

    /// <summary>
    /// Gets a value indicating whether multiple instances of the application are allowed.
    /// </summary>
    /// <value>True if multiple instances are permitted; otherwise, false.</value>
    protected abstract bool AllowMultipleInstances { get; }

    /// <summary>
    /// Gets the base path for application data files.
    /// </summary>
    /// <value>The directory path containing application assemblies.</value>
    public string BasePath => fileSystem.Directory.GetParent(Assembly.GetExecutingAssembly().Location)!.FullName;

    /// <summary>
    /// Gets the path for application data storage.
    /// </summary>
    /// <value>The data subdirectory within the application base path.</value>
    public string DataPath => fileSystem.Path.Combine(BasePath, "data");
    protected virtual bool CanShowSplashScreen => true;
    protected readonly TimeProvider timeProvider = TimeProvider.System;
    /// <summary>
    /// Gets the current environment name (Development, Staging, Production).
    /// </summary>
    protected string _environmentName { get; }
    /// <summary>
    /// Gets the original command-line arguments passed to the application.
    /// </summary>
    protected string[] _args { get; }
    /// <summary>
    /// Gets the WPF startup arguments processed during OnStartup.
    /// </summary>
    protected string[] _argsStartup { get; private set; }
    /// <summary>
    /// Gets the configured application host containing all services and configuration.
    /// </summary>
    protected IHost _host { get; private set; }

    protected LorronixPrismApplication(string[] args, string environmentName)
    {
        _args = args;
        _environmentName = environmentName;

        fileSystem = new FileSystem();
        environmentProvider = systemEnvironmentProvider;
        environmentVariableProvider = systemEnvironmentProvider;

        // Personally identifiable data in identity-model logs is shown only in the Development
        // environment, compared case-insensitively.
        IdentityModelEventSource.ShowPII = environmentName.Equals(Environments.Development, StringComparison.OrdinalIgnoreCase);

        //Create a temporal one with default level Information.
        var loggerFactory = LoggerFactory.Create(builder =>
        {
            // Nivel mínimo
            var minLevel = _environmentName.Equals(Environments.Development, StringComparison.OrdinalIgnoreCase) ? LogLevel.Debug : LogLevel.Information;

            builder
                .AddConsole()      // Consola estándar
                .AddDebug()        // Para Visual Studio Output
                .AddEventLog()     // Solo Windows: log en VisorNT
                .SetMinimumLevel(minLevel);
        });

        logger = loggerFactory.CreateLogger(nameof(LorronixPrismApplication));

        // The binding error callback resolves from Container on each error, so it relies on the
        // container being ready by the time WPF reports binding failures.
        BindingErrorListener.Listen(message =>
        {
            Container.Resolve<ILogger<LorronixPrismApplication>>().LogError("Binding error: {Error}", message);
        });
    }

    [ExcludeFromCodeCoverage]
    protected override void OnStartup(StartupEventArgs e)
    {
        // Once closing has begun, startup is skipped entirely.
        if (_applicationIsClosing)
        {
            return;
        }

        _argsStartup = e.Args;

        // Check if application is already running
        if (!AllowMultipleInstances && _firstInstanceMutex != null && !_firstInstanceMutex.WaitOne(0, true))
        {
            return;
        }

        // The splash screen is shown before base.OnStartup so that it is visible while Prism
        // builds the container and modules.
        if (CanShowSplashScreen)
        {
            ShowSplashScreen();
        }

        // The handlers are attached here, not in the constructor, so a second instance that
        // returns early never installs them.
        AppDomain.CurrentDomain.UnhandledException += AppDomainGlobalExceptionHandler;
        DispatcherUnhandledException += ApplicationDispatcherUnhandledException;
        TaskScheduler.UnobservedTaskException += TaskSchedulerUnobservedTaskException;

        base.OnStartup(e);
    }

    protected override IContainerExtension CreateContainerExtension()
    {
        // The extension is kept in a field because ConfigureHostServices later copies its services
        // into the host collection.
        _lorronixContainerExtension = new LorronixContainerExtension(new ServiceCollection()) { Finalizing = StartHost };
        return _lorronixContainerExtension;
    }

    /// <summary>
    /// Builds the host from the Prism registrations and the configuration, logging and service hooks,
    /// hands its provider to the container and starts it. The dispatcher keeps running while the
    /// hosted services start, so those that continue on the UI thread can finish.
    /// </summary>
    private void StartHost()
    {
        _host = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder(_args)
            .UseEnvironment(_environmentName)
            .ConfigureAppConfiguration(ConfigureAppConfiguration)
            .ConfigureLogging(ConfigureLogging)
            .ConfigureServices(ConfigureHostServices)
            .Build();
        _lorronixContainerExtension!.ServiceProvider = _host.Services;

        var started = _host.StartAsync();
        var frame = new DispatcherFrame();
        started.ContinueWith(_ => frame.Continue = false, TaskScheduler.Default);
        Dispatcher.PushFrame(frame);
        started.GetAwaiter().GetResult();
    }

    /// <summary>
    /// Configures application configuration sources for Prism service registration.
    /// Override this method to customize configuration sources added to the application's
    /// configuration builder during Prism container initialization.
    /// </summary>
    /// <param name="hostBuilderContext">Context containing environment information and existing configuration.</param>
    /// <param name="configurationBuilder">Configuration builder for adding configuration sources.</param>
    /// <example>
    /// <code>
    /// protected override void ConfigureAppConfiguration(HostBuilderContext context, IConfigurationBuilder builder)
    /// {
    ///     builder.AddJsonFile(Path.Combine(BasePath, "appsettings.json"), optional: true);
    ///     builder.AddEnvironmentVariables();
    /// }
    /// </code>
    /// </example>
    protected virtual void ConfigureAppConfiguration(HostBuilderContext hostBuilderContext, IConfigurationBuilder configurationBuilder) { }

    /// <summary>
    /// Configures Microsoft.Extensions.Logging providers and settings.
    /// Override this method to set up logging providers, log levels, and logging filters.
    /// This is called before services are configured, allowing logging to be available during service setup.
    /// </summary>
    /// <param name="hostBuilderContext">Context containing environment information and existing configuration.</param>
    /// <param name="loggingBuilder">Logging builder for adding logging providers and configuring logging behavior.</param>
    /// <example>
    /// <code>
    /// protected override void ConfigureLogging(HostBuilderContext hostContext, ILoggingBuilder loggingBuilder)
    /// {
    ///     loggingBuilder.AddConsole();
    ///     loggingBuilder.AddDebug();
    ///     loggingBuilder.SetMinimumLevel(LogLevel.Information);
    /// }
    /// </code>
    /// </example>
    protected virtual void ConfigureLogging(HostBuilderContext hostBuilderContext, ILoggingBuilder loggingBuilder) { }

    /// <summary>
    /// Configures dependency injection services for the application.
    /// Override this method to register services, singletons, transients, and other dependencies.
    /// This is called after logging is configured, so logging services are available.
    /// </summary>
    /// <param name="hostBuilderContext">Context containing environment information and existing configuration.</param>
    /// <param name="services">Service collection for registering dependencies.</param>
    /// <example>
    /// <code>
    /// protected override void ConfigureServices(HostBuilderContext hostContext, IServiceCollection services)
    /// {
    ///     services.AddSingleton<IDataService, DataService>();
    ///     services.AddTransient<IUserService, UserService>();
    ///     services.AddHttpClient();
    ///     services.AddLogging();
    /// }
    /// </code>
    /// </example>
    protected virtual void ConfigureServices(HostBuilderContext hostBuilderContext, IServiceCollection services) { }

    private void ConfigureHostServices(HostBuilderContext context, IServiceCollection services)
    {
        // Registrations already made through Prism come first, so later registrations from
        // ConfigureServices can override them.
        services.Add(_lorronixContainerExtension!.Services);

        ConfigureServices(context, services);

        // Prism services
        services.Replace(ServiceDescriptor.Singleton<IHostLifetime, WpfHostLifetime>());
        services.AddSingleton<IContainerExtension>(_lorronixContainerExtension);
        services.AddWpfBlazorWebView();
        services.AddRadzenComponents();


    }

    /// <summary>
    /// Called after the Dependency Injection container has been created. Allows the application
    /// to override or replace the container it will use. At this point, the ContainerRegistry cannot
    /// be used to register services since it's already been built.
    /// </summary>
    [ExcludeFromCodeCoverage]
    protected override void OnInitialized()
    {
        // From this point HandleException may resolve IExceptionService from the container; before
        // this it falls back to a plain message box.
        _isInitialized = true;
        base.OnInitialized();

        if (DXSplashScreen.IsActive)
        {
            DXSplashScreen.Close();
        }
    }

    [ExcludeFromCodeCoverage]
    protected void ApplicationClosing(object sender, CancelEventArgs e)
    {
        _applicationIsClosing = true;
    }

    /// <summary>
    /// Handles Dispatcher thread exceptions, ensuring proper logging and error display management.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void ApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        // Marking the exception handled stops WPF from ending the process before HandleException
        // can report it and shut down in order.
        e.Handled = true;
        HandleException(e.Exception);
    }

    /// <summary>
    /// Handles unobserved background task exceptions, logging them and forcing
    /// termination when any of them is not an aborted socket.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void TaskSchedulerUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        // Only non-socket exceptions are counted; a task whose inner exceptions are all
        // SocketException is logged as warnings and the application keeps running.
        var unhandledExceptions = 0;
        foreach (var exception in e.Exception.Flatten().InnerExceptions)
        {
            //Error reading or writing bytes in a socket that has been aborted produce this exception
            if (exception is SocketException)
            {
                logger?.LogWarning("Socket was aborted. Message: {Message}. CallStack: {StackTrace}", exception.Message, exception.StackTrace);
                continue;
            }

            logger?.LogError(exception, "Unhandled exception on background task");
            unhandledExceptions++;
        }

        if (unhandledExceptions > 0)
        {
            //Force termination
            HandleException(e.Exception);
        }
    }

    [ExcludeFromCodeCoverage]
    private void AppDomainGlobalExceptionHandler(object sender, UnhandledExceptionEventArgs e)
    {
        HandleException(e.ExceptionObject);
    }

    /// <summary>
    /// Handles unhandled exceptions and forces application shutdown.
    /// </summary>
    [ExcludeFromCodeCoverage]
    protected void HandleException(object e)
    {
        // The container is only used after OnInitialized; resolving it earlier could fail while a
        // failure is already being handled.
        var exceptionService = _isInitialized ? Container.Resolve<IExceptionService>() : null;

        if (e is Exception exception)
        {
            logger.LogCritical(exception, "Unhandled exception");
        }

        // No dialog or message box is shown while closing, but shutdown still happens below.
        if (!_applicationIsClosing)
        {
            if (exceptionService != null)
            {
                Container.Resolve<IApplicationDispatcherService>().Dispatch(() =>
                {
                    exceptionService.HandleException(e);
                });
            }
            else if (e is Exception ex)
            {
                // The message is cut to 600 characters so a deep chain of inner exceptions cannot
                // produce an oversized message box.
                MessageBox.Show(ErrorUtils.GetFullErrorMessage(ex).Truncate(600));
            }

        }

        // Shutdown is marshalled to the UI thread because background-task and app-domain handlers
        // may run on other threads.
        Current.Dispatcher.Invoke(Shutdown);
    }

    [ExcludeFromCodeCoverage]
    private static void ShowSplashScreen()
    {
        DXSplashScreen.Show((o) =>
        {
            var splash = DXSplashScreen.DefaultSplashScreenWindowCreator(o);
            // Topmost is off so the splash screen does not cover dialogs raised during startup,
            // such as the initialization error.
            splash.Topmost = false;
            WindowFadeAnimationBehavior.SetEnableAnimation(splash, true);
            return splash;
        }, _ => new Lorronix.Library.Wpf.Controls.SplashScreen() { DataContext = new SplashScreenViewModel() }, null, null);
        // Clears any previous status text so the splash starts empty.
        DXSplashScreen.SetState(string.Empty);
    }

    [ExcludeFromCodeCoverage]
    protected void SetSplashStatus(string statusTextId, params object[] arguments)
    {
        // Status updates are ignored when no splash screen is shown, so callers need not check
        // CanShowSplashScreen.
        if (DXSplashScreen.IsActive)
        {
            DXSplashScreen.SetState(Container.Resolve<IStringLocalizer>().GetString(statusTextId, arguments));
        }
    }

    protected async Task<bool> CheckUpdates(CancellationToken cancellationToken)
    {
        SetSplashStatus("Update_CheckingVersion");

        var updateService = Container.Resolve<IApplicationUpdateService>();
        updateService.OnApplicationUpdatesChecked += (sender, e) =>
        {
            if (e.HasToUpdate)
            {
                // Zero is passed as the starting percentage before any download progress events
                // arrive.
                SetSplashStatus("Update_NewVersionFound", 0);
                return;
            }

            SetSplashStatus("Update_NoVersionFound");
        };
        updateService.OnApplicationDownloadProgressChanged += (sender, e) =>
        {
            // Progress is rounded to a whole number; for example 42.6 is shown as 43.
            SetSplashStatus("Update_NewVersionFound", Convert.ToInt32(e.Progress));
        };
        updateService.OnApplicationDownloaded += (sender, e) =>
        {
            SetSplashStatus("Update_NewVersionDownloaded");
        };
        updateService.OnDownloadNoSpaceLeft += (sender, e) =>
        {
            Container.Resolve<ILogger<LorronixPrismApplication>>().LogWarning("There is no space left to download the new version");
        };

        // Handlers are added on each call to the resolved service, so calling this more than once
        // may attach them again.
        return await updateService.CheckUpdates(cancellationToken);
    }

    [ExcludeFromCodeCoverage]
    protected void CheckIfAlreadyRunning(string appId)
    {
        // Check if application is already running
        var assembly = Assembly.GetEntryAssembly()!;
        var version = assembly.GetName().Version!;
        // Requesting initial ownership on creation only succeeds for the first process; WaitOne(0)
        // then tells whether ownership was obtained.
        _firstInstanceMutex = new Mutex(true, $"{appId}.{version.ToString(2)}.{_environmentName}");
        if (!_firstInstanceMutex.WaitOne(0, true))
        {
            logger.LogWarning("Application is already running.");

            //Focus the other window
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            // The other instance is found by process name, so a different program with the same
            // executable name could be matched.
            var otherInstance = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName).FirstOrDefault(p => p.Id != currentProcess.Id);
            if (otherInstance != null)
            {
                WindowHelper.BringProcessToFront(otherInstance);
            }

            // Shutdown is requested here, and OnStartup also returns early when the mutex is not
            // owned, so no splash or handlers start.
            Shutdown();
        }
    }
}
