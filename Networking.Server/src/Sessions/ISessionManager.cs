using Networking.Connection;

namespace Networking.Server.Sessions;

/// <summary>
/// A client is expected to be in at most one session, as GetSessionForClient returns a single
/// session.
/// </summary>
public interface ISessionManager
{
   void AddSession(ISession session);
   void RemoveSession(ISession session);
   IEnumerable<ISession> GetSessions();
   ISession? GetSessionById(string sessionId);
   ISession? GetSessionForClient(IClientConnection clientConnection);
   void RemoveFromAllSessions(IClientConnection clientConnection);
   /// <summary>
   /// Call this after clients leave, so that an empty session can be cleaned up.
   /// </summary>
   void CheckCleanupSession(ISession session);
   
   /// <summary>
   /// Load ISessions from the stream
   /// </summary>
   Task Load(Stream stream);
   /// <summary>
   /// Serialize the ISessions to the stream
   /// </summary>
   Task Save(Stream stream);
}
