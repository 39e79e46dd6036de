/*
 * Passes session events (session added or removed, client joined or left) straight to logger
 * extension methods, handing on the session id and any duration unchanged. The class keeps no
 * state beyond the injected logger.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Networking.Server.Analytics
{
    internal sealed class AnalyticsService : IAnalyticsService
    {
        private readonly ILogger<AnalyticsService> _logger;

        public AnalyticsService(ILogger<AnalyticsService> logger)
        {
            _logger = logger;
        }

        public void SessionAdded(string sessionId)
        {
            _logger.SessionAdded(sessionId);
        }

        public void SessionRemoved(string sessionId, TimeSpan duration)
        {
            _logger.SessionRemoved(sessionId, duration);
        }

        public void JoinSession(string sessionId)
        {
            _logger.JoinSession(sessionId);
        }

        public void LeaveSession(string sessionId, TimeSpan duration)
        {
            _logger.LeaveSession(sessionId, duration);
        }
    }
}
