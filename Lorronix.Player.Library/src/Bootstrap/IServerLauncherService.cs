/*
 * Starts and stops a server, both as awaitable operations that honour cancellation.
 */
using Lorronix.Library.Services.Scenes.Bootstrap;

namespace Lorronix.Player.Library.Bootstrap
{
    public interface IServerLauncherService
    {
        Task Start(CancellationToken cancellationToken);

        Task Stop(CancellationToken cancellationToken);
    }
}
