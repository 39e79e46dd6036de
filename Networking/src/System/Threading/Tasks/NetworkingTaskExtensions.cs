/*
 * Runs a task without awaiting it while still observing any failure. Cancellation is logged at
 * debug level and other exceptions at error level, and both are passed to the optional callback.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace System.Threading.Tasks;

public static class NetworkingTaskExtensions
{
    public static void Forget(this Task task, ILogger? logger, Action<Exception>? exceptionCallback = null)
    {
        // If the task has already completed, ForgetAsync finishes synchronously here, including
        // any callback.
        _ = ForgetAsync(task, logger, exceptionCallback);
    }

    internal static async Task ForgetAsync(Task task, ILogger? logger, Action<Exception>? exceptionCallback)
    {
        try
        {
            await task;
        }
        catch (OperationCanceledException ex)
        {
            logger?.LogDebug(ex, "Operation canceled");
            exceptionCallback?.Invoke(ex);
        }
        catch (Exception ex)
        {
            logger?.LogError(ex, "Unhandled exception");
            exceptionCallback?.Invoke(ex);
        }
    }
}
