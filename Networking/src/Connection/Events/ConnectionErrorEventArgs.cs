/*
 * Carries the exception reported by a connection's OnError event, which the Connect extension
 * turns into a faulted task.
 */
using System.Diagnostics.CodeAnalysis;

namespace Networking.Connection.Events
{
    [ExcludeFromCodeCoverage]
    public class ConnectionErrorEventArgs : EventArgs
    {
        public Exception Exception { get; }

        public ConnectionErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
