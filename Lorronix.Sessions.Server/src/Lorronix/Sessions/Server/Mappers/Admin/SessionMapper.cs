/*
 * Turns persisted session rows into admin Session entities, copying only Id and SessionId, one
 * entity per row in input order, into an eagerly built list.
 */
using Lorronix.Sessions.Server.Sessions.Entities.Admin;

namespace Lorronix.Sessions.Server.Mappers.Admin;

internal sealed class SessionMapper
{
   public IEnumerable<Session> ToSession(
      IEnumerable<global::Lorronix.Sessions.Persistence.Model.Session> persistedSessions
   )
   {
      var sessions = new List<Session>();
      foreach (var session in persistedSessions)
      {
         var sessionAdmin = new Session
         {
            Id = session.Id,
            SessionId = session.SessionId
         };

         sessions.Add(sessionAdmin);
      }
      return sessions;
   }
}
