using System.Collections.Generic;

namespace Lorronix.Sessions.Server.Communication
{
    /// <summary>
    /// Map of client connected to all sessions.
    /// </summary>
    public interface IConnectionMap
    {
        /// <summary>
        /// Get the <see cref="UserConnection"/>'s count, for all sessions, associated to a client's organization.
        /// </summary>
        /// <param name="organizationId">The organization's identifier.</param>
        /// <param name="clientId">
        /// The client's identifier.
        /// Not needed for users' connections.
        /// </param>
        /// <returns>The number of <see cref="UserConnection"/> associated to the client's organization.</returns>
        int GetOrganizationConnectionCount(string organizationId, string clientId);

        /// <summary>
        /// Get the <see cref="UserConnection"/>'s ids, for a specific session, associated to a session.
        /// </summary>
        /// <param name="sessionId">The session's identifier.</param>
        /// <returns>The ids of the <see cref="UserConnection"/> associated to a session.</returns>
        IEnumerable<string> GetSessionConnectionsIds(string sessionId);

        /// <summary>
        /// Get the <see cref="UserConnection"/>'s count, for a specific session.
        /// </summary>
        /// <param name="sessionId">The session's identifier.</param>
        /// <returns>The number of <see cref="UserConnection"/> associated to a session.</returns>
        int GetSessionConnectionCount(string sessionId);

        /// <summary>
        /// Get the count of a client's <see cref="UserConnection"/>s, for a specific session.
        /// </summary>
        /// <param name="sessionId">The session's identifier.</param>
        /// <param name="clientId">
        /// The client's identifier.
        /// Not needed for users' connections.
        /// </param>
        /// <returns>The number of a client's <see cref="UserConnection"/> associated to a session.</returns>
        int GetSessionConnectionCount(string sessionId, string clientId);

        /// <summary>
        /// Add a connection to the map.
        /// </summary>
        /// <param name="connectionId">The identifier of the connection.</param>
        /// <param name="organizationId">The organization's identiifer.</param>
        /// <param name="sessionId">The session's identifier.</param>
        /// <param name="userId">The user's identifier.</param>
        /// <param name="clientId">
        /// The client's identifier.
        /// Not needed for users' connections.
        /// </param>
        void AddConnection(string connectionId, string organizationId, string sessionId, string userId, string clientId);

        /// <summary>
        /// Get a connection from the map.
        /// </summary>
        /// <param name="connectionId">The identifier of the connection.</param>
        /// <returns>The connection if exists, null otherwise.</returns>
        (UserConnection, string organizationId, string sessionId) GetConnection(string connectionId);

        /// <summary>
        /// Remove a connection from the map.
        /// </summary>
        /// <param name="connectionId">The identifier of the connection.</param>
        /// <param name="organizationId">The organization's identiifer.</param>
        /// <param name="sessionId">The session's identifier.</param>
        /// <param name="userId">The user's identifier.</param>
        /// <param name="clientId">
        /// The client's identifier.
        /// Not needed for users' connections.
        /// </param>
        void RemoveConnection(string connectionId, string organizationId, string sessionId, string userId, string clientId);
    }
}
