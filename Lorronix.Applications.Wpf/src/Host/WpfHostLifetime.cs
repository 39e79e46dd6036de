using System.Windows;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Application;
using AppDomain = System.AppDomain;

namespace Lorronix.Applications.Wpf.Host;

/// <summary>
/// Provides program initialization and shutdown callbacks to listen for WPF system events.
/// </summary>
/// <param name="applicationDispatcherService">
/// The application dispatcher wrapper service.
/// </param>
/// <param name="hostApplicationLifetime">
/// Allows consumers to be notified of application lifetime events.
/// </param>
/// <param name="hostEnvironment">
/// Provides information about the hosting environment an application is running in.
/// </param>
/// <param name="logger">
/// Used to log any diagnostic information.
/// </param>
/// <param name="hostOptionsAccessor">
/// Used to retrieve the host configuration options.
/// </param>
public sealed class WpfHostLifetime(IApplicationDispatcherService applicationDispatcherService,
    IHostApplicationLifetime hostApplicationLifetime, IHostEnvironment hostEnvironment,
    ILogger<WpfHostLifetime> logger, IOptions<HostOptions> hostOptionsAccessor) : IHostLifetime, IDisposable
{
    /// <summary>
    /// Starts unset and is set only in Dispose, so OnProcessExit can block until the host has been
    /// disposed.
    /// </summary>
    private readonly ManualResetEvent _shutdownBlock = new(initialState: false);

    private readonly HostOptions _hostOptions = hostOptionsAccessor.Value;

    private CancellationTokenRegistration _applicationStartedRegistration;
    private CancellationTokenRegistration _applicationStoppingRegistration;

    /// <inheritdoc />
    public Task WaitForStartAsync(CancellationToken cancellationToken)
    {
        // The static lambda takes the instance through the state argument instead of capturing it.
        _applicationStartedRegistration = hostApplicationLifetime.ApplicationStarted.Register(static state =>
        {
            ((WpfHostLifetime)state!).OnApplicationStarted();
        }, this);

        _applicationStoppingRegistration = hostApplicationLifetime.ApplicationStopping.Register(static state =>
        {
            ((WpfHostLifetime)state!).OnApplicationStopping();
        }, this);

        // ProcessExit covers exits that skip the WPF Exit event, such as a window manager
        // shutdown.
        AppDomain.CurrentDomain.ProcessExit += OnProcessExit;

        // Application.Current must already exist here, so the host has to start after the WPF
        // application is created.
        global::System.Windows.Application.Current.Exit += OnApplicationExiting;

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    /// <inheritdoc />
    public void Dispose()
    {
        // Set first to release any OnProcessExit wait before the rest of the cleanup runs.
        _shutdownBlock.Set();

        // Detaching runs through the dispatcher because the Application object belongs to the UI
        // thread.
        applicationDispatcherService.Dispatch(() =>
        {
            AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;

            global::System.Windows.Application.Current.Exit -= OnApplicationExiting;
        });

        _applicationStartedRegistration.Dispose();
        _applicationStoppingRegistration.Dispose();
    }

    private void OnApplicationStarted()
    {
        logger.LogInformation("Application started");
        logger.LogInformation("Hosting environment: {EnvironmentName}", hostEnvironment.EnvironmentName);
        logger.LogInformation("Content root path: {ContentRootPath}", hostEnvironment.ContentRootPath);
    }

    private void OnApplicationStopping() => logger.LogInformation("Application is shutting down...");

    // Called when process is exiting. It can be anything that stops
    // the start up deliberately without properly shutting down. e.g.:
    // * Pressing Ctrl+C or Ctrl+Break from a console window,
    // * Closing console window,
    // * A shutdown message from window manager
    // In WPF application life time model OnProcessExit message
    // is received *after* application is stopped.
    internal void OnProcessExit(object? sender, EventArgs e)
    {
        // Safe to call again after OnApplicationExiting has already asked the host to stop.
        hostApplicationLifetime.StopApplication();

        // Waits at most ShutdownTimeout; a timeout only logs and is followed by a second wait of
        // equal length.
        if (!_shutdownBlock.WaitOne(_hostOptions.ShutdownTimeout))
        {
            logger.LogInformation(
                "Waiting for the host to be disposed, please ensure all 'IHost' instances are wrapped in 'using' blocks");
        }

        // Final blocking wait, if Dispose calls are not done within default host shutdown 
        // timeout (5 seconds by default), there is nothing much that can be done.
        _shutdownBlock.WaitOne(_hostOptions.ShutdownTimeout);
    }

    /// <summary>
    /// Closing the WPF application stops the host.
    /// </summary>
    private void OnApplicationExiting(object? sender, ExitEventArgs e) => hostApplicationLifetime.StopApplication();
}
