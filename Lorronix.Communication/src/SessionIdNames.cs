namespace Lorronix.Communication;

/// <summary>
/// Names for session identifiers.
/// </summary>
public static class SessionIdNames
{
    /// <summary>
    /// The identifier for a local session created in the Control Panel when the server is offline.
    /// </summary>
    public const string OfflineSessionId = "lorronix-controlPanel-local-session";
}
