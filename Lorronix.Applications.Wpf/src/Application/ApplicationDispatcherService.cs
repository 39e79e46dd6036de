/*
 * Runs callbacks through a WPF dispatcher, preferring the current thread's and falling back to the
 * application's; if neither exists, nothing runs.
 */
using System.Windows.Threading;
using Lorronix.Applications.Application;

namespace Lorronix.Applications.Wpf.Application;

internal sealed class ApplicationDispatcherService : IApplicationDispatcherService
{
    public void Dispatch(Action callback)
    {
        var dispatcher = Dispatcher.FromThread(Thread.CurrentThread) ?? System.Windows.Application.Current?.Dispatcher;
        if (dispatcher == null)
        {
            return;
        }

        dispatcher.Invoke(callback);
    }

    public async Task DispatchAsync(Func<Task> callback, CancellationToken cancellationToken)
    {
        var dispatcher = Dispatcher.FromThread(Thread.CurrentThread) ?? System.Windows.Application.Current?.Dispatcher;
        if (dispatcher != null)
        {
            // Unwrap makes the await wait for the callback's own task to finish, not only for it
            // to start on the dispatcher.
            await dispatcher.InvokeAsync(() => callback(), DispatcherPriority.Normal, cancellationToken).Task.Unwrap();
        }
    }
}
