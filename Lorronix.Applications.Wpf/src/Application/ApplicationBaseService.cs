using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Services.Dialogs;
using Lorronix.Applications.Application;

namespace Lorronix.Applications.Wpf.Application;

/// <summary>
/// Base service class providing common application lifecycle functionality for WPF applications.
/// </summary>
/// <remarks>
/// This abstract service handles application startup error handling, localization, logging, and graceful shutdown management.
/// Derived classes must implement the <see cref="Initialize"/> method for specific initialization logic.
/// Integrates with Prism's dialog service for user-friendly error reporting and IApplicationExitService for proper shutdown handling.
/// </remarks>
public abstract class ApplicationBaseService : IApplicationService
{
    private readonly IApplicationExitService _applicationExitService;
    protected readonly IDialogService _dialogService;
    private readonly ILogger<ApplicationBaseService> _logger;
    protected readonly IStringLocalizer _stringLocalizer;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationBaseService"/> class.
    /// </summary>
    /// <param name="applicationExitService">The application exit service for managing application shutdown.</param>
    /// <param name="dialogService">The dialog service for displaying error messages to users.</param>
    /// <param name="logger">The logger for recording application startup errors and lifecycle events.</param>
    /// <param name="stringLocalizer">The localization service for error messages and user interface text.</param>
    protected ApplicationBaseService(
        IApplicationExitService applicationExitService,
        IDialogService dialogService,
        ILogger<ApplicationBaseService> logger,
        IStringLocalizer stringLocalizer)
    {
        _applicationExitService = applicationExitService;
        _dialogService = dialogService;
        _logger = logger;
        _stringLocalizer = stringLocalizer;
    }

    /// <summary>
    /// Failures from Initialize never propagate to the caller; they are logged and turned into a
    /// localized error dialog whose only button exits the application.
    /// </summary>
    public async Task Start(CancellationToken cancellationToken)
    {
        // An empty message means initialization succeeded, so no dialog is shown and the
        // application keeps running.
        var errorMessage = string.Empty;
        try
        {
            await Initialize(cancellationToken);
        }
        catch (Exception ex)
        {
            // The exception detail goes only to the log; the user sees a fixed localized text,
            // never the exception message.
            errorMessage = _stringLocalizer.GetString("General_ApplicationInitializationError");
            _logger.LogError(ex, "Error starting application");
        }

        // The dialog is shown outside the catch block so the await does not happen while the
        // exception is still being handled.
        if (!string.IsNullOrEmpty(errorMessage))
        {
            await _dialogService.ShowPositiveDialog(_stringLocalizer.GetString("General_ErrorTitle"), errorMessage,
            _stringLocalizer.GetString("General_Ok"), _ =>
            {
                // Exit closes the main window rather than killing the process, so normal
                // window-closing handlers still run.
                Shutdown();
            });
        }
    }

    /// <summary>
    /// Initializes the specific application services for this WPF application.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token to monitor for initialization cancellation requests.</param>
    /// <returns>A task representing the asynchronous initialization operation.</returns>
    protected abstract Task Initialize(CancellationToken cancellationToken);

    /// <summary>
    /// Initiates application shutdown through the exit service.
    /// </summary>
    private void Shutdown() => _applicationExitService.Exit();
}
