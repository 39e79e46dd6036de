using System.Globalization;
using System.Text;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Prism.Services.Dialogs;
using Lorronix.Library.Dialogs;
using Lorronix.Library.Errors;
using IEnvironmentProvider = System.IEnvironmentProvider;

namespace Lorronix.Applications.Wpf.Errors;

/// <summary>
/// Handles global exceptions.
/// </summary>
/// <param name="dialogService">
/// The dialog service.
/// </param>
/// <param name="busyDialogService">
/// Used to control the application busy status.
/// </param>
/// <param name="environmentProvider">
/// Provides information about the context in which context an application is running.
/// </param>
/// <param name="logger">
/// Used to log any diagnostic information.
/// </param>
/// <param name="stringLocalizer">
/// The string localizer service.
/// </param>
/// <param name="optionsAccessor">
/// Used to retrieve the exception configuration options.
/// </param>
internal sealed class ExceptionService(IDialogService dialogService, IBusyDialogService busyDialogService,
    IEnvironmentProvider environmentProvider, ILogger<ExceptionService> logger, IStringLocalizer stringLocalizer,
    IOptions<ExceptionOptions> optionsAccessor) : IExceptionService
{
    /// <summary>
    /// Read once at construction; later option changes are not picked up.
    /// </summary>
    private readonly ExceptionOptions _options = optionsAccessor.Value;

    /// <inheritdoc />
    public void HandleException(object? obj)
    {
        // Removed first so the busy overlay does not hide the error dialog.
        busyDialogService.ClearDialog();

        var exception = obj as Exception;

        if (exception is not null)
        {
            var stringBuilder = new StringBuilder();

            // Walks the inner-exception chain from outermost to innermost, adding each message, a
            // blank line and its stack trace.
            for (Exception? exceptionToLog = exception; exceptionToLog is not null; exceptionToLog = exceptionToLog.InnerException)
            {
                // Invariant culture keeps the text the same under any UI culture; StackTrace may
                // be null for an exception that was never thrown.
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture,"{0}{1}{1}{2}", exceptionToLog.Message, environmentProvider.NewLine, exceptionToLog.StackTrace);
            }

            string message = stringBuilder.ToString();

            // The text goes in as a parameter so braces in exception messages are not read as
            // template placeholders.
            logger.LogCritical("{Message}", message);

            dialogService.Show(_options.ExceptionDialogContentName,
                new DialogParameters
                {
                    { "Title", stringLocalizer.GetString("General_ExceptionTitle").Value },
                    { "Message", message }
                }, static _ => { });
        }
        else
        {
            // A non-exception object still shows the dialog, but with an empty message and nothing
            // logged.
            dialogService.Show(_options.ExceptionDialogContentName,
                new DialogParameters
                {
                    { "Title", stringLocalizer.GetString("General_ExceptionTitle").Value },
                    { "Message", string.Empty }
                }, static _ => { });
        }
    }
}
