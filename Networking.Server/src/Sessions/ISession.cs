using System.Collections.Concurrent;
using Networking.Connection;
using Networking.Messages;

namespace Networking.Server.Sessions;

/// <summary>
/// SessionObjects and Properties are concurrent because handlers on different connections can
/// change a session at the same time.
/// </summary>
public interface ISession
{
   string SessionId { get; }
   DateTime Date { get; }
   int ClientsCount { get; }
   int SessionObjectCount { get; }
   ConcurrentDictionary<string, ServerSessionObject> SessionObjects { get; }
   SessionClients SessionClients { get; }
   ConcurrentDictionary<string, object> Properties { get; }
   bool Contains(IClientConnection connection);
   /// <summary>
   /// Behaviour ids are mapped to compact ints for the wire, and these two methods must stay
   /// inverse to each other.
   /// </summary>
   int GetIntForBehaviourId(string behaviourId);
   string GetBehaviourIdForInt(int intId);

   /// <returns>False if there is already a Session Object with the same Id</returns>
   bool AddSessionObject(ServerSessionObject sessionObject);
   /// <summary>
   /// This returns null when no object has that id.
   /// </summary>
   ServerSessionObject? GetSessionObject(string id);

   /// <returns>False if there is no connection in the session</returns>
   bool RemoveFromSession(IClientConnection connection, out TimeSpan duration);

   /// <summary>
   /// Utility method for removing all session objects that are inactive due to their last client leaving the session.
   /// </summary>
   void CleanupSessionObjects();
   /// <returns>False if there is no session object with the id</returns>
   bool RemoveSessionObject(string objectId);

   /// <returns>False if there is not session object with the object id</returns>
   bool AddBehaviourToObject(string objectId, string behaviourId, PersistenceType persistType);
   /// <summary>
   /// This returns null when either the object or the behaviour is absent.
   /// </summary>
   SessionBehaviour? GetSessionBehaviour(string objectId, string behaviourId);

   /// <summary>
   ///    A shortcut to broadcast a message to every Client connection in the Session
   /// </summary>
   void SendMessageToAll<TMessage>(TMessage message) where TMessage : IMessage;
       
   /// <summary>
   ///    A shortcut to send a message to specific Client connections
   /// </summary>
   void SendMessageTo<TMessage>(TMessage message, IEnumerable<IClientConnection> targetConnections) where TMessage : IMessage;
       
   /// <summary>
   ///    A shortcut to broadcast a message to every Client connection in the Session except specific connections
   /// </summary>
   void SendMessageExcept<TMessage>(TMessage message, IEnumerable<IClientConnection> exceptConnections) where TMessage : IMessage;

   /// <summary>
   ///    specific message type that contains a network behaviour
   /// </summary>
   /// <param name="messageType">the sent type</param>
   void ManagePersistence(int behaviourIntId, int messageType, byte[] containedBytes,
      IEnumerable<string> targetClientIds, IEnumerable<string> excludedClientIds);
}
