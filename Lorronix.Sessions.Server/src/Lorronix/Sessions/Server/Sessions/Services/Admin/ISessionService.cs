using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Entities = Lorronix.Sessions.Server.Sessions.Entities.Admin;

namespace Lorronix.Sessions.Server.Sessions.Services.Admin
{
    /// <summary>
    /// Services related to sessions
    /// </summary>
    public interface ISessionService
    {
        /// <summary>
        /// Gets the <see cref="Entities.Session"/>s.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token to cancel the operation if needed.</param>
        Task<(IEnumerable<Entities.Admin.Session> Sessions, IEnumerable<string> NotFoundSessionIds)> GetAll(string[] sessionIds, CancellationToken cancellationToken);
    }
}
