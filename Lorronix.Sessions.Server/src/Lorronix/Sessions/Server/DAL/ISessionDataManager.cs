using System.Collections.Generic;
using System.Threading.Tasks;

using FluentResults;

using Lorronix.Sessions.Server.Model;

namespace Lorronix.Sessions.Server.DAL
{
    /// <summary>
    /// Data manager about <see cref="Session"/> operations. 
    /// </summary>
    public interface ISessionDataManager
    {
        /// <summary>
        /// Get all sessions in an organization.
        /// </summary>
        /// <param name="organizationId">The organization's identifier.</param>
        /// <returns>The list of sessions.</returns>
        Task<IEnumerable<Session>> GetAll(string organizationId);

        /// <summary>
        /// Get a session by id.
        /// </summary>
        /// <param name="id">The session's identifier.</param>
        /// <returns>The result of the operation that contains a <see cref="Session"/> if found.</returns>
        Task<Result<Session>> Get(string id);

        /// <summary>
        /// Create a session.
        /// </summary>
        /// <param name="session">The session to be created.</param>
        /// <returns>The result of the operation that contains the created <see cref="Session"/>.</returns>
        Task<Result<Session>> Create(Session session);

        /// <summary>
        /// Update a session.
        /// </summary>
        /// <param name="id">The session's identifier.</param>
        /// <param name="session">The updated <see cref="Session"/>.</param>
        /// <returns>The result of the operation that contains the updated <see cref="Session"/>.</returns>
        Task<Result<Session>> Update(string id, Session session);

        /// <summary>
        /// Delete several sessions by id.
        /// </summary>
        /// <param name="ids">The sessions' identifiers.</param>
        Task<ResultBase> DeleteAll(IEnumerable<int> ids);

        /// <summary>
        /// Delete a session by id.
        /// </summary>
        /// <param name="id">The session's identifier.</param>
        /// <returns>The result of the opertaion.</returns>
        Task<ResultBase> Delete(string id);
    }
}
