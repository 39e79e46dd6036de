/*
 * Contract for starting and stopping a server, both asynchronous and cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Applications.Server;

public interface IServerLauncherService
{
    Task Start(CancellationToken cancellationToken);
    Task Stop(CancellationToken cancellationToken);
}
