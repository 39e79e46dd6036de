/*
 * Requests an application restart and reports whether one has been requested.
 */
namespace Lorronix.Applications.Application;

public interface IApplicationRestartService
{
    bool RestartRequested { get; }

    void Restart();
}
