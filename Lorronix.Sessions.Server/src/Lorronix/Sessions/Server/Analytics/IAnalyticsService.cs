using System;

using Microsoft.Extensions.Logging;

namespace Lorronix.Sessions.Server.Analytics
{
    /// <summary>
    /// Service for analytics about the server usage
    /// </summary>
    public interface IAnalyticsService
    {
        /// <summary>
        /// Both counts are reported together so that a logged event shows how far over the limit
        /// the organization was.
        /// </summary>
        void ConcurrentConnectionLimitReached(int organizationConcurrentConnections, int maxConcurrentConnections);

        void JoinSession(string sessionId);

        void LeaveSession(string sessionId, TimeSpan duration);
    }
}
