/*
 * Holds the state of one session on the server: its clients, the objects they created, the
 * behaviours attached to those objects and the messages saved for them. Objects come in through
 * AddSessionObject, then behaviours through AddBehaviourToObject. That method also registers each
 * behaviour id under a compact int in the GuidToIntTranslation given to the constructor, and
 * records the owning object in _objectForBehaviour. Traffic addressed by that int goes through
 * ManagePersistence, which walks from the int to the behaviour id, then to the object and the
 * behaviour, and stores the bytes there. RemoveFromSession and RemoveSessionObject undo these
 * registrations and tell the remaining clients through the IMessageProcessor.
 */
using System.Collections.Concurrent;
using System.Text;
using Microsoft.Extensions.Logging;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Senders;
using Networking.Serialization;

namespace Networking.Server.Sessions;

/// <summary>
/// Every lookup table here is a ConcurrentDictionary with ordinal string comparison, so ids must
/// match exactly, including case.
/// </summary>
internal sealed class Session : ISession
{
    private readonly GuidToIntTranslation _guidToIntTranslation;
    private readonly IMessageProcessor _messageProcessor;
    /// <summary>
    /// Counter behind the int ids handed out by AddBehaviourToObject; it is never decremented, so
    /// an int released when an object is removed is not handed out again by this session.
    /// </summary>
    private int _nextFreeBehaviourIntId;
    private readonly ILogger _logger;

    public string SessionId { get; }
    /// <summary>
    /// Creation time in UTC, fixed when the instance is built.
    /// </summary>
    public DateTime Date { get; } = DateTime.UtcNow;
    public int ClientsCount => SessionClients.Count;
    public int SessionObjectCount => SessionObjects.Count;
    public SessionClients SessionClients { get; }
    /// <summary>
    /// Objects keyed by their Id; RemoveFromSession and CleanupSessionObjects iterate it while
    /// entries are being removed, which ConcurrentDictionary enumeration tolerates.
    /// </summary>
    public ConcurrentDictionary<string, ServerSessionObject> SessionObjects { get; } = new(StringComparer.Ordinal);
    public ConcurrentDictionary<string, object> Properties { get; } = new(StringComparer.Ordinal);
    /// <summary>
    /// Reverse map from behaviour id to the id of the object carrying it. AddBehaviourToObject
    /// fills it, RemoveSessionObject empties it per behaviour, and ManagePersistence consults it to
    /// find the object without scanning every object.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _objectForBehaviour = new(StringComparer.Ordinal);

    public Session(
        string sessionId,
        GuidToIntTranslation guidToIntTranslation,
        SessionClients sessionClients,
        ILoggerFactory loggerFactory,
        IMessageProcessor messageProcessor)
    {
        SessionId = sessionId;
        _guidToIntTranslation = guidToIntTranslation;
        SessionClients = sessionClients;
        _messageProcessor = messageProcessor;
        // The logger category ends with the session id, so log entries from different sessions can
        // be told apart.
        _logger = loggerFactory.CreateLogger(GetType().FullName + " - " + SessionId);
    }

    public bool Contains(IClientConnection connection)
    {
        // GetClientIdFor yields null when no registered client holds this connection, which is the
        // not-found case.
        return SessionClients.GetClientIdFor(connection) is not null;
    }

    public int GetIntForBehaviourId(string behaviourId)
    {
        return _guidToIntTranslation.GetIntForGuid(behaviourId);
    }

    /// <summary>
    /// Both lookups pass through to the translation table filled by AddBehaviourToObject; this one
    /// gives null for an int with no registered behaviour.
    /// </summary>
    public string? GetBehaviourIdForInt(int intId)
    {
        return _guidToIntTranslation.GetGuidForInt(intId);
    }

    public bool AddSessionObject(ServerSessionObject sessionObject)
    {
        // A second object with an Id already present is rejected, and the first one is kept.
        if (SessionObjects.ContainsKey(sessionObject.Id)) return false;

        SessionObjects.TryAdd(sessionObject.Id, sessionObject);
        _logger.LogInformation("Created object: {SessionObjectId}", sessionObject.Id);
        return true;
    }

    public ServerSessionObject? GetSessionObject(string id)
    {
        return SessionObjects.TryGetValue(id, out var sessionObject) ? sessionObject : null;
    }

    /// <summary>
    /// Returns false and a zero duration when the connection is not in the session. Otherwise
    /// duration runs from the client's join date, which UpdateClientConnection keeps across
    /// reconnects; for a client that joined 90 seconds ago it is 90 seconds.
    /// </summary>
    public bool RemoveFromSession(IClientConnection connection, out TimeSpan duration)
    {
        if (!Contains(connection))
        {
            _logger.LogError("Can't remove client from session {SessionId}. Client {ClientId} not found, connected clients: {SessionClients} ",
                SessionId, connection.Connection.Endpoint, SessionClients.ToString());
            duration = default;
            return false;
        }

        // find the clientId of the disconnected connection
        var disconnectClientId = SessionClients.GetClientIdFor(connection)!;
        duration = DateTime.UtcNow - SessionClients.GetClientJoinDate(disconnectClientId)!.Value;
        // The client is removed before any message is sent, so none of the broadcasts below reach
        // it.
        SessionClients.Remove(disconnectClientId);

        var objectsToDestroy = new List<ServerSessionObject>();
        var authorityLostObjects = new List<ServerSessionObject>();
        foreach (var sessionObject in SessionObjects.Values)
        {
            // Non-persistent objects the leaver created are destroyed. Any other object the leaver
            // held authority over, including persistent ones it created, goes back to having no
            // owner. Because of the else, a destroyed object is never also listed as having lost
            // authority.
            if (sessionObject.GetIsPersistent() is false && sessionObject.CreatorClientId.Equals(disconnectClientId))
            {
                objectsToDestroy.Add(sessionObject);
            }
            else if (sessionObject.AuthorizedClientId.Equals(disconnectClientId))
            {
                // client had authority over the object -> revert back to transform server
                sessionObject.AuthorizedClientId = string.Empty;

                authorityLostObjects.Add(sessionObject);
            }
        }

        // Send authority change output to clients
        var authorityResponse = new SessionObjectAuthorityResponse()
        {
            Id = Guid.NewGuid().ToString(),
            Success = true,
            SessionObjectsAuthorityData = authorityLostObjects.ConvertAll(so => new SessionObjectAuthorityData()
            {
                Success = true,
                SessionObjectId = so.Id,
                Authority = false,
                Owner = string.Empty
            })
        };
        // The authority and leave messages are sent even when the authority list is empty, so the
        // other clients learn that the client left in every case.
        SendMessageExcept(authorityResponse, [connection]);

        var leaveSessionResponse = new LeaveSessionResponse()
        {
            ClientId = disconnectClientId,
            Success = true
        };
        SendMessageExcept(leaveSessionResponse, [connection]);

        // RemoveSessionObject also drops each object's behaviour int mappings, so saved messages
        // for those behaviours can no longer be reached through ManagePersistence.
        var toDestroyIds = objectsToDestroy.Select(so => so.Id);
        foreach (var id in toDestroyIds)
            RemoveSessionObject(id);

        // Send nfo for object that are destroyed
        var destroyMessage = new DestroySessionObjectResponse()
        {
            Id = Guid.NewGuid().ToString(),
            DestroySessionObjectsData = objectsToDestroy.ConvertAll(so => new DestroySessionObjectResponseData()
            {
                Success = true,
                SessionObjectId = so.Id
            }),
            Success = true
        };
        // Goes to every remaining client; the leaver was already taken out of SessionClients.
        SendMessageToAll(destroyMessage);
        _logger.LogDebug("Objects remove message sent: {SessionObjectIds}", objectsToDestroy.Select(so => so.Id));
        _logger.LogInformation("Objects in session: {NumSessions}", SessionObjects.Count);

        return true;
    }

    /// <summary>
    /// Removes every object through RemoveSessionObject so that behaviour int mappings are released
    /// along with the dictionary entries; no client is notified here.
    /// </summary>
    public void CleanupSessionObjects()
    {
        var objectIds = SessionObjects.Select(obj => obj.Key);
        foreach (var objectId in objectIds)
            RemoveSessionObject(objectId);

        _logger.LogDebug("Cleanup session objects");
    }

    /// <summary>
    /// Unregisters each behaviour of the object from both the int translation and
    /// _objectForBehaviour before the object goes. A later ManagePersistence call for one of its
    /// ints then stops at the first lookup instead of reaching a removed object. An unknown id is
    /// logged with every registered key and returns false.
    /// </summary>
    public bool RemoveSessionObject(string objectId)
    {
        if (SessionObjects.TryGetValue(objectId, out var sessionObject))
        {
            // behaviours to unregister mapping
            foreach (var behaviourId in sessionObject.SessionBehaviours.Values.Select(s => s.BehaviourId))
            {
                _guidToIntTranslation.Unregister(behaviourId);
                _objectForBehaviour.TryRemove(behaviourId, out _);
            }

            sessionObject.SessionBehaviours.Clear();
            SessionObjects.TryRemove(objectId, out _);
            _logger.LogInformation("Object removed: {SessionObjectId}", sessionObject.Id);
            return true;
        }

        var stringBuilder = new StringBuilder();
        foreach (var kvp in SessionObjects)
        {
            stringBuilder.Append(kvp.Key).Append(" -> ").AppendLine(kvp.Value.Id);
        }

        _logger.LogError("Trying to remove non existing object: {ObjectId}. Registered:{RegisteredSessionObjects}", objectId, stringBuilder.ToString());
        return false;
    }

    /// <summary>
    /// Fails when the object is unknown or already carries this behaviour id. Otherwise it adds the
    /// behaviour, its owner entry and a fresh int id.
    /// </summary>
    public bool AddBehaviourToObject(string objectId, string behaviourId, PersistenceType persistType)
    {
        if (!SessionObjects.TryGetValue(objectId, out var sessionObject))
        {
            var stringBuilder = new StringBuilder();
            foreach (var kvp in SessionObjects)
            {
                stringBuilder.Append(kvp.Key).Append(" -> ").AppendLine(kvp.Value.Id);
            }

            _logger.LogError("Trying to remove non existing object: {ObjectId}. Registered:{RegisteredSessionObjects}", objectId, stringBuilder.ToString());
            return false;
        }

        if (sessionObject.SessionBehaviours.ContainsKey(behaviourId))
        {
            return false;
        }

        var sessionBehaviour = new SessionBehaviour(behaviourId, persistType);
        sessionObject.SessionBehaviours.TryAdd(sessionBehaviour.BehaviourId, sessionBehaviour);
        _objectForBehaviour.TryAdd(sessionBehaviour.BehaviourId, objectId);

        // The increment is atomic, so concurrent adds to one session get distinct int ids.
        int intId = Interlocked.Increment(ref _nextFreeBehaviourIntId) - 1;
        // Increment returns the new value, so subtracting one makes ids start at 0: the first
        // behaviour gets 0, the second 1. This int is what later arrives at ManagePersistence.
        _guidToIntTranslation.Register(sessionBehaviour.BehaviourId, intId);
        _logger.LogInformation("Created Behaviour: {BehaviourId} on Session Object: {SessionObjectId}",
            sessionBehaviour.BehaviourId, sessionObject.Id);
        return true;
    }

    /// <summary>
    /// Returns null when either the object or the behaviour on it is missing.
    /// </summary>
    public SessionBehaviour? GetSessionBehaviour(string objectId, string behaviourId)
    {
        SessionBehaviour? behaviour = null;
        if (SessionObjects.TryGetValue(objectId, out var sessionObject) &&
            sessionObject.SessionBehaviours.TryGetValue(behaviourId, out var b))
        {
            behaviour = b;
        }

        return behaviour;
    }

    public void SendMessageToAll<TMessage>(TMessage message) where TMessage : IMessage
    {
        // GetClientConnections returns an array, so clients joining or leaving during the loop do
        // not change who this send reaches.
        foreach (var connection in SessionClients.GetClientConnections())
        {
            _messageProcessor.SendMessage(connection, message);
        }
    }

    /// <summary>
    /// Sends to the given connections whether or not they belong to this session.
    /// </summary>
    public void SendMessageTo<TMessage>(TMessage message, IEnumerable<IClientConnection> targetConnections) where TMessage : IMessage
    {
        foreach (var connection in targetConnections)
            _messageProcessor.SendMessage(connection, message);
    }

    public void SendMessageExcept<TMessage>(TMessage message, IEnumerable<IClientConnection> exceptConnections) where TMessage : IMessage
    {
        // Exclusion is by reference identity. exceptConnections is enumerated once for each
        // client, so a lazy sequence passed in is re-run every time.
        var targetClients = SessionClients.GetClientConnections().Where(c => !exceptConnections.Any(ce => ReferenceEquals(c, ce)));

        foreach (var connection in targetClients)
            _messageProcessor.SendMessage(connection, message);
    }

    /// <summary>
    /// Resolves behaviourIntId to a behaviour id and then to its object via _objectForBehaviour.
    /// Each failed step logs the relevant map and drops the message.
    /// </summary>
    public void ManagePersistence(int behaviourIntId, int messageType, byte[] containedBytes,
        IEnumerable<string> targetClientIds, IEnumerable<string> excludedClientIds)
    {
        var behaviourId = GetBehaviourIdForInt(behaviourIntId);
        if (behaviourId is null)
        {
            LogNoBehaviourIdError(behaviourIntId);
            return;
        }

        if (!_objectForBehaviour.ContainsKey(behaviourId))
        {
            LogUnknownBehaviourIdError(behaviourId);
            return;
        }

        HandleSessionObject(behaviourId, messageType, containedBytes, targetClientIds, excludedClientIds);
    }

    private void HandleSessionObject(string behaviourId, int messageType, byte[] containedBytes,
        IEnumerable<string> targetClientIds, IEnumerable<string> excludedClientIds)
    {
        // The indexer throws for a missing key; ManagePersistence checks ContainsKey before
        // calling here.
        var objectId = _objectForBehaviour[behaviourId];
        if (!SessionObjects.TryGetValue(objectId, out var sessionObject))
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("Object ").Append(objectId).Append(" not registered in ").AppendLine(nameof(Session))
                .AppendLine("Registered SessionObjects map:");
            foreach (var kvp in SessionObjects)
            {
                stringBuilder.Append(kvp.Key).Append(" -> ").AppendLine(kvp.Value.Id);
            }

            LogError(stringBuilder.ToString());
            return;
        }

        if (!sessionObject.SessionBehaviours.TryGetValue(behaviourId, out var sessionBehaviour))
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("Behaviour for guid ").Append(behaviourId).Append(" not registered in ")
                .AppendLine(nameof(sessionObject.SessionBehaviours)).AppendLine("Registered SessionBehaviours map:");
            foreach (var kvp in sessionObject.SessionBehaviours)
            {
                stringBuilder.Append(kvp.Key).Append(" -> ").AppendLine(kvp.Value.BehaviourId);
            }

            LogError(stringBuilder.ToString());
            return;
        }

        // Unix milliseconds do not depend on the local time zone, even though DateTimeOffset.Now
        // is local time.
        var creationTimeMs = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        var message = new Persistence.SavedMessage(containedBytes, creationTimeMs, targetClientIds, excludedClientIds);
        // Whether the message is appended, replaces older ones or is dropped depends on the
        // behaviour's PersistType.
        sessionBehaviour.SaveMessage(messageType, message);
    }

    #region Logging helpers

    private void LogNoBehaviourIdError(int behaviourIntId)
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("Behaviour ID [null] for int ").Append(behaviourIntId).AppendLine(" does not exist")
            .AppendLine("Registered _guidToIntTranslation map:");
        // Dumps every int registration so the missing int can be compared with what is registered.
        foreach (var kvp in _guidToIntTranslation.GetMap())
        {
            stringBuilder.Append(kvp.Key).Append(" -> ").AppendLine(kvp.Value);
        }

        LogError(stringBuilder.ToString());
    }

    private void LogUnknownBehaviourIdError(string behaviourId)
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("Behaviour ").Append(behaviourId).Append(" object unknown. Not in ")
            .Append(nameof(_objectForBehaviour)).AppendLine(" map")
            .AppendLine("Registered _objectForBehaviour map:");
        foreach (var kvp in _objectForBehaviour)
        {
            stringBuilder.Append(kvp.Key).Append(" -> ").AppendLine(kvp.Value);
        }

        LogError(stringBuilder.ToString());
    }

    private void LogError(string message)
    {
        _logger.LogError("{Message}", message);
    }

    #endregion
}
