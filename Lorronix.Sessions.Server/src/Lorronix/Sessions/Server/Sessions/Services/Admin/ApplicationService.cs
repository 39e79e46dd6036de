/*
 * Loads the persisted applications whose SessionId is in the given set of numeric session ids and
 * maps them to admin Application entities through ApplicationMapper.
 */
using Microsoft.EntityFrameworkCore;
using Lorronix.Sessions.Persistence;
using Lorronix.Sessions.Server.Mappers.Admin;
using Lorronix.Sessions.Server.Sessions.Entities.Admin;

namespace Lorronix.Sessions.Server.Sessions.Services.Admin;

internal sealed class ApplicationService : IApplicationService
{
   private readonly ApplicationMapper _applicationMapper;
   private readonly SessionsDbContext _sessionsDbContext;

   public ApplicationService(
      ApplicationMapper applicationMapper,
      SessionsDbContext sessionsDbContext
   )
   {
      _applicationMapper = applicationMapper;
      _sessionsDbContext = sessionsDbContext;
   }

   public async Task<IEnumerable<Application>> GetAll(
      IEnumerable<int> sessionIds,
      CancellationToken cancellationToken
   )
   {
      // The filter is part of the database query, and the rows are loaded into an array before
      // mapping. Duplicate ids in sessionIds still match each row once.
      var applications = await _sessionsDbContext.Set<global::Lorronix.Sessions.Persistence.Model.Application>()
                                                 .Where(x => sessionIds.Any(id => id == x.SessionId))
                                                 .ToArrayAsync(cancellationToken);
      // Returns an empty result when nothing matches, including when
      // sessionIds is empty.
      if (!applications.Any())
      {
         return Array.Empty<Application>();
      }

      // The mapped order is the order the database returned the rows, which this query does not
      // fix.
      return _applicationMapper.ToApplication(applications);
   }
}
