/*
 * Message announcing a session status change, with the owner flag and an optional causing
 * exception. SessionService clears its joined session when this arrives with Stopped for that
 * session's id.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Sessions.Messages;

[ExcludeFromCodeCoverage]
public class SessionStatusChangedMessage
{
    public string SessionId { get; }
    public bool IsSessionOwner { get; }
    public SessionStatus SessionStatus { get; }
    public Exception Exception { get; }

    public SessionStatusChangedMessage(string sessionId, bool isSessionOwner, SessionStatus sessionStatus) : this(sessionId, isSessionOwner, sessionStatus, null)
    {
    }

    public SessionStatusChangedMessage(string sessionId, bool isSessionOwner, SessionStatus sessionStatus, Exception exception)
    {
        SessionId = sessionId;
        IsSessionOwner = isSessionOwner;
        SessionStatus = sessionStatus;
        Exception = exception;
    }
}
