/*
 * Converts between live ISession objects and the plain Persistence records kept in JSON. The
 * instance Map rebuilds each session through the injected ISessionFactory, restoring objects,
 * behaviours with their saved messages, client ids and properties in that order. The static Map
 * walks the same tree the other way. Only client ids cross in either direction, and each restored
 * id is added with a null value.
 */
using System.Collections.Concurrent;
using Networking.Messages;
using Networking.Server.Sessions;

namespace Networking.Server.Persistence;

public class SessionMapper
{
    private readonly ISessionFactory _sessionFactory;

    public SessionMapper(ISessionFactory sessionFactory)
    {
        _sessionFactory = sessionFactory;
    }

    public IEnumerable<ISession> Map(IEnumerable<Session> sessions)
    {
        List<ISession> deserializedSessions = new List<ISession>();

        foreach (Session session in sessions)
        {
            ISession deserializedSession = _sessionFactory.Create(session.SessionId);

            // AddBehaviourToObject gets only the object id, and the behaviour it makes is read
            // back from deserializedSessionObject, so the object is added to the session first.
            foreach (SessionObject sessionObject in session.SessionObjects)
            {
                ServerSessionObject deserializedSessionObject = new ServerSessionObject(sessionObject.ObjectId, sessionObject.AuthorizedClientId, sessionObject.CreationTimeMs, sessionObject.Properties);
                deserializedSession.AddSessionObject(deserializedSessionObject);

                foreach (SessionBehaviour sessionBehaviour in sessionObject.Behaviours.Values)
                {
                    deserializedSession.AddBehaviourToObject(sessionObject.ObjectId, sessionBehaviour.BehaviourId, sessionBehaviour.PersistType);
                    // Replaces the behaviour's SavedMessages with a new dictionary whose values
                    // are ConcurrentQueue copies of the saved lists, under the same keys; key 3
                    // holding two messages becomes a queue of those two, in their order.
                    deserializedSessionObject.GetSessionBehaviour(sessionBehaviour.BehaviourId).SavedMessages = new(sessionBehaviour.SavedMessages.Select(
                        saved => KeyValuePair.Create(saved.Key, (IEnumerable<SavedMessage>)new ConcurrentQueue<SavedMessage>(saved.Value))));
                }
            }

            // Cleared first so the list holds exactly the saved ids, whatever the factory put
            // there.
            deserializedSession.SessionClients.Clear();
            foreach (SessionClient sessionClient in session.SessionClients)
            {
                deserializedSession.SessionClients.Add(sessionClient.ClientId, null);
            }

            // TryAdd leaves a key that is already present in place instead of overwriting it.
            foreach (KeyValuePair<string, MessageParam> property in session.Properties)
            {
                deserializedSession.Properties.TryAdd(property.Key, property.Value);
            }

            deserializedSessions.Add(deserializedSession);
        }


        return deserializedSessions;
    }

    public static IEnumerable<Session> Map(IEnumerable<ISession> sessions)
    {
        List<Session> savedSessions = new List<Session>();
        foreach (ISession session in sessions)
        {
            List<SessionObject> sessionObjects = new List<SessionObject>();
            List<SessionClient> sessionClients;
            // Only the dictionary values are used, and foreach casts each one to
            // ServerSessionObject, throwing InvalidCastException for any other type.
            foreach (ServerSessionObject sessionObject in session.SessionObjects.Select(static so => so.Value))
            {
                SessionObject savedSessionObject = new SessionObject
                {
                    ObjectId = sessionObject.Id,
                    AuthorizedClientId = sessionObject.AuthorizedClientId,
                    CreationTimeMs = sessionObject.CreationTimeMs,
                    Properties = sessionObject.Properties
                };

                // Behaviours are keyed by BehaviourId with ordinal comparison, and Add throws
                // ArgumentException if two behaviours on one object share an id.
                Dictionary<string, SessionBehaviour> behaviours = new Dictionary<string, SessionBehaviour>(StringComparer.Ordinal);

                foreach (Networking.Server.Sessions.SessionBehaviour sessionBehaviour in sessionObject.SessionBehaviours.Select(s => s.Value))
                {
                    SessionBehaviour savedSessionBehaviour = new SessionBehaviour
                    {
                        BehaviourId = sessionBehaviour.BehaviourId,
                        PersistType = sessionBehaviour.PersistType,
                        SavedMessages = sessionBehaviour.SavedMessages
                    };

                    behaviours.Add(sessionBehaviour.BehaviourId, savedSessionBehaviour);
                }

                savedSessionObject.Behaviours = behaviours;

                sessionObjects.Add(savedSessionObject);
            }

            sessionClients = new List<SessionClient>();
            // Only ids are written, which is why the instance Map restores them with null values.
            foreach (string id in session.SessionClients.GetClientIds())
            {
                sessionClients.Add(new SessionClient
                {
                    ClientId = id
                });
            }

            Session savedSession = new Session
            {
                SessionId = session.SessionId,
                SessionObjects = sessionObjects.ToArray(),
                SessionClients = sessionClients.ToArray(),
                Properties = new Dictionary<string, MessageParam>(StringComparer.Ordinal)
            };

            foreach (KeyValuePair<string, object> property in session.Properties)
            {
                // The cast throws InvalidCastException for a value that is not a MessageParam,
                // while a null value passes through as null.
                savedSession.Properties.Add(property.Key, (MessageParam)property.Value);
            }

            savedSessions.Add(savedSession);
        }

        return savedSessions;
    }
}
