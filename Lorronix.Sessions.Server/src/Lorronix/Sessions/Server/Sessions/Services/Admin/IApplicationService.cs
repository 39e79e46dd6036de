using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Entities = Lorronix.Sessions.Server.Sessions.Entities.Admin;

namespace Lorronix.Sessions.Server.Sessions.Services.Admin
{
    /// <summary>
    /// Services related to applications
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// Gets the <see cref="Entities.Application"/>s.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token to cancel the operation if needed.</param>
        Task<IEnumerable<Entities.Admin.Application>> GetAll(IEnumerable<int> sessionIds, CancellationToken cancellationToken);
    }
}
