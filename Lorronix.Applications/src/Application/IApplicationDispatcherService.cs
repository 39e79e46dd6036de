/*
 * Runs a callback through a dispatcher, either directly or as an awaited task with cancellation.
 */
namespace Lorronix.Applications.Application;

public interface IApplicationDispatcherService
{
    void Dispatch(Action callback);

    Task DispatchAsync(Func<Task> callback, CancellationToken cancellationToken);
}
