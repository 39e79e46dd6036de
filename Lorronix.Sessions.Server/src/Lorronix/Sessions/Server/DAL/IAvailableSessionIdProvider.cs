using System.Threading.Tasks;

namespace Lorronix.Sessions.Server.DAL
{
    /// <summary>
    /// A service to provide available session identifiers.
    /// </summary>
    public interface IAvailableSessionIdProvider
    {
        /// <summary>
        /// Get an available session identifier.
        /// </summary>
        /// <returns>An available session identifier.</returns>
        Task<string> GetAvailableSessionId();

        /// <summary>
        /// Check if a session identifier is available.
        /// </summary>
        /// <param name="sessionId">The session identifier to verify if it's available.</param>
        /// <returns>True if the session identifier is available, false otherwise.</returns>
        Task<bool> IsAvailable(string sessionId);
    }
}
