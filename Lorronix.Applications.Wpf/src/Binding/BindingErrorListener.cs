/*
 * Routes WPF data-binding trace lines to a log action given to Listen.
 */
using System.Diagnostics;

namespace Lorronix.Applications.Wpf.Binding;

public class BindingErrorListener : TraceListener
{
    private Action<string> _logAction = null!;

    public static void Listen(Action<string> logAction)
    {
        PresentationTraceSources.DataBindingSource.Listeners.Add(
            new BindingErrorListener() { _logAction = logAction }
        );
    }

    /// <summary>
    /// Partial writes are dropped, so only whole lines reach the log action.
    /// </summary>
    public override void Write(string? message) { }

    public override void WriteLine(string? message)
    {
        _logAction?.Invoke(message);
    }
}
