/*
 * Passes connection-limit, session-join and session-leave events straight to logger extension
 * methods of the same names, so each analytics event here ends up as a log entry and nothing is
 * stored or counted.
 */
namespace Lorronix.Sessions.Server.Analytics;

internal sealed class AnalyticsService : IAnalyticsService
{
    private readonly ILogger<AnalyticsService> _logger;

    public AnalyticsService(ILogger<AnalyticsService> logger)
    {
        _logger = logger;
    }

    public void ConcurrentConnectionLimitReached(int organizationConcurrentConnections, int maxConcurrentConnections)
    {
        _logger.ConcurrentConnectionLimitReached(organizationConcurrentConnections, maxConcurrentConnections);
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
