/*
 * Requests a restart by setting a flag that is never cleared here, then exiting normally through
 * the exit service.
 */
using Lorronix.Applications.Application;

namespace Lorronix.Applications.Wpf.Application;

internal sealed class ApplicationRestartService(IApplicationExitService applicationExitService) : IApplicationRestartService
{
    public bool RestartRequested { get; private set; }

    public void Restart()
    {
        RestartRequested = true;
        applicationExitService.Exit();
    }
}
