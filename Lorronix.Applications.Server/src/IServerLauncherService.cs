/*
 * Contract for starting and stopping the server launcher asynchronously.
 */
namespace Lorronix.Applications.Server;

public interface IServerLauncherService
{
    Task Start(CancellationToken cancellationToken);

    Task Stop(CancellationToken cancellationToken);
}
