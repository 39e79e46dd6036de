using Microsoft.Extensions.Logging;

// ReSharper disable once CheckNamespace
namespace System.Threading.Tasks;

/// <summary>
///     Variety of extension methods wrapping <see cref="Task" /> instances.
/// </summary>
public static class TaskExtensions
{
    /// <summary>
    ///     Allows to pass and handle exceptions thrown within a tasks execution by means of an <see cref="ILogger" /> passed.
    /// </summary>
    /// <param name="task">Current running <see cref="Task" /></param>
    /// <param name="logger">An instance implementing<see cref="ILogger" />.</param>
    public static void Forget(this Task task, ILogger? logger)
    {
        // A null logger still observes the exception, so it is swallowed without any logging.
        task.Forget(e =>
        {
            logger?.LogError(e, "Unhandled exception", []);
            return Task.CompletedTask;
        });
    }

    /// <summary>
    ///     Allows to pass and handle exceptions thrown within a tasks execution by means of a function.
    /// </summary>
    /// <param name="task">Current running <see cref="Task" /></param>
    /// <param name="callback">A function handling an <see cref="Exception" />.</param>
    public static void Forget(this Task task, Func<Exception, Task> callback)
    {
        // A task that already ran to completion has nothing to observe and is skipped. Cancelled
        // tasks are still awaited, so their cancellation exception reaches the callback.
        if (!task.IsCompleted || task.IsFaulted)
        {
            // The returned task is not awaited. If the callback itself throws, that exception
            // stays unobserved on the discarded task.
            InternalForget(task, callback);
        }

        return;

        static async Task InternalForget(Task task, Func<Exception, Task> callback)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                await callback(e);
            }
        }
    }
}
