using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Sessions.Server.Communication
{
    /// <summary>
    /// Services associated to the management of a session.
    /// </summary>
    public interface ISessionHandler
    {
        /// <summary>
        /// Close a session for users and clients.
        /// </summary>
        /// <param name="sessionId">The session's identifier.</param>
        /// <param name="cancellationToken">A cancellation token to cancel the operation if needed.</param>
        Task CloseSession(string sessionId, CancellationToken cancellationToken);

        /// <summary>
        /// Connect a client to a session's message groups.
        /// </summary>
        /// <param name="connectionData">A <see cref="ConnectionData"/> that contains information about the client's connection properties.</param>
        /// <returns>A task for awaiting the operation.</returns>
        Task Connect(ConnectionData connectionData);

        /// <summary>
        /// Disconnect a client from a session's message groups.
        /// </summary>
        /// <param name="connectionData">A <see cref="ConnectionData"/> that contains information about the client's connection properties.</param>
        /// <returns>A task for awaiting the operation.</returns>
        Task Disconnect(ConnectionData connectionData);
    }
}
