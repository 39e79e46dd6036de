/*
 * Server-side session object that adds a thread-safe map of behaviours keyed by id with ordinal
 * comparison, the creating client, the currently authorized client, and a creation time in
 * milliseconds. Every constructor chains to the first one, which makes the creator the initial
 * authorized client.
 */
using Networking.Messages;
using System.Collections.Concurrent;

namespace Networking.Server.Sessions;

public class ServerSessionObject : SessionObject
{
    public ConcurrentDictionary<string, SessionBehaviour> SessionBehaviours { get; } = new ConcurrentDictionary<string, SessionBehaviour>(StringComparer.Ordinal);

    public long CreationTimeMs { get; }
    public string CreatorClientId { get; set; }
    public string AuthorizedClientId { get; set; }

    public ServerSessionObject(string objectId, string creatorClientId, long creationTimeMs, IDictionary<MessageParam, MessageParam> properties) : base(objectId, properties)
    {
        CreatorClientId = creatorClientId;
        AuthorizedClientId = creatorClientId;
        CreationTimeMs = creationTimeMs;
    }

    /// <summary>
    /// Starts with an empty property dictionary.
    /// </summary>
    public ServerSessionObject(string objectId, string creatorClientId, long creationTimeMs) : this(objectId, creatorClientId, creationTimeMs, new Dictionary<MessageParam, MessageParam>())
    {
    }

    /// <summary>
    /// Takes the id and properties from an existing SessionObject.
    /// </summary>
    public ServerSessionObject(SessionObject sessionObject, string creatorClientId, long creationTimeMs) : this(sessionObject.Id, creatorClientId, creationTimeMs, sessionObject.Properties)
    {
    }

    /// <summary>
    /// Returns null rather than throwing when no behaviour has this id.
    /// </summary>
    public SessionBehaviour? GetSessionBehaviour(string behaviourId)
    {
        if (SessionBehaviours.TryGetValue(behaviourId, out var value))
            return value;

        return null;
    }
}
