/*
 * Ends the WPF application: a normal exit closes the main window, while a forced exit shuts the
 * application down directly, and both log first.
 */
using Microsoft.Extensions.Logging;
using Lorronix.Applications.Application;

namespace Lorronix.Applications.Wpf.Application;

internal sealed class ApplicationExitService(ILogger<ApplicationExitService> logger) : IApplicationExitService
{
    public void Exit()
    {
        logger.LogInformation("Shutting down...");
        System.Windows.Application.Current?.MainWindow?.Close();
    }

    public void ForceExit()
    {
        logger.LogInformation("Forced shutdown...");
        System.Windows.Application.Current?.Shutdown();
    }
}
