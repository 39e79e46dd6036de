/*
 * Looks up sessions by their string SessionId and returns the mapped admin sessions together with
 * the requested ids that had no row.
 */
using Microsoft.EntityFrameworkCore;
using Lorronix.Sessions.Persistence;
using Lorronix.Sessions.Server.Mappers.Admin;
using Lorronix.Sessions.Server.Sessions.Entities.Admin;

namespace Lorronix.Sessions.Server.Sessions.Services.Admin;

internal sealed class SessionService : ISessionService
{
   private readonly SessionsDbContext _sessionsDbContext;
   private readonly SessionMapper _sessionMapper;

   public SessionService(
      SessionsDbContext sessionsDbContext,
      SessionMapper sessionMapper
   )
   {
      _sessionsDbContext = sessionsDbContext;
      _sessionMapper = sessionMapper;
   }

   public async Task<(IEnumerable<Session> Sessions, IEnumerable<string> NotFoundSessionIds)> GetAll(
      string[] sessionIds,
      CancellationToken cancellationToken
   )
   {
      var sessions = await _sessionsDbContext.Set<global::Lorronix.Sessions.Persistence.Model.Session>()
                                             .Where(x => sessionIds.Any(id => id == x.SessionId))
                                             .ToArrayAsync(cancellationToken);
      // Except is an in-memory set difference against the loaded SessionId values. Duplicates in
      // sessionIds appear once, in order of first appearance. For example, requesting [a, b, a]
      // when only a exists gives [b]. It is deferred and runs when the caller enumerates it.
      var notFoundSessionIds = sessionIds.Except(sessions.Select(s => s.SessionId));

      return (_sessionMapper.ToSession(sessions), notFoundSessionIds);
   }
}
