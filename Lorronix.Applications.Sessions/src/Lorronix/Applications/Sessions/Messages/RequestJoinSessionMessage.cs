using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Sessions.Messages;

/// <summary>
/// Represents a request message to join a session identified by its unique session ID.
/// </summary>
/// <remarks>This message is typically used to initiate the process of connecting to a specific session as
/// identified by its session ID.</remarks>
/// <param name="sessionId">The unique identifier of the session to join. Cannot be null or empty.</param>
[ExcludeFromCodeCoverage]
public class RequestJoinSessionMessage(string sessionId)
{
    /// <summary>
    /// Gets the unique identifier for the session associated with this instance.
    /// </summary>
    public string SessionId { get; } = sessionId;
}
