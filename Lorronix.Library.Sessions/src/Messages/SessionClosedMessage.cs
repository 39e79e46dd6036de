/*
 * Message carrying the id of a closed session; SessionService turns it into a Stopped status.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Sessions.Messages;

[ExcludeFromCodeCoverage]
public class SessionClosedMessage
{
    public string SessionId { get; }

    public SessionClosedMessage(string sessionId)
    {
        SessionId = sessionId;
    }
}
