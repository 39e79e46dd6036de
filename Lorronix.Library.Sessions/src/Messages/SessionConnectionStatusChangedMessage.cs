/*
 * Internal message reporting a change in connection status for a named transport, optionally with
 * the exception that caused it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Sessions.Messages;

[ExcludeFromCodeCoverage]
internal sealed class SessionConnectionStatusChangedMessage
{
    public string Transport { get; }
    public SessionConnectionStatus Status { get; }
    public Exception Exception { get; }

    /// <summary>
    /// Chains to the full constructor with a null exception, so Exception is set only when the
    /// three-argument form is used.
    /// </summary>
    public SessionConnectionStatusChangedMessage(string transport, SessionConnectionStatus status) : this(transport, status, null)
    {
    }

    public SessionConnectionStatusChangedMessage(string transport, SessionConnectionStatus status, Exception exception)
    {
        Transport = transport;
        Status = status;
        Exception = exception;
    }
}
