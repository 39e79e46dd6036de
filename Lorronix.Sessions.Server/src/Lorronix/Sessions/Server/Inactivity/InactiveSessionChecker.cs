/*
 * Quartz job that deletes stored sessions whose last activity is older than a configured age and
 * that have no live connections in the connection map. Each run opens its own service scope to get
 * a database context. It filters candidates by timestamp in the database query and by connection
 * count in memory, then removes them in one save and logs each deleted id. Quartz is told not to
 * run two instances of this job at once, and any exception is logged instead of rethrown.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Quartz;
using Lorronix.Sessions.Persistence;
using Lorronix.Sessions.Persistence.Model;
using Lorronix.Sessions.Server.Communication;
using Lorronix.Sessions.Server.Configuration;

namespace Lorronix.Sessions.Server.Inactivity;

[DisallowConcurrentExecution]
internal sealed class InactiveSessionChecker : IJob
{
    private readonly IConnectionMap _connectionMap;
    private readonly ILogger<InactiveSessionChecker> _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly TimeProvider _timeProvider;
    private readonly SessionInactivityOptions _sessionInactivityOptions;

    public InactiveSessionChecker(
        IConnectionMap connectionMap,
        ILogger<InactiveSessionChecker> logger,
        IOptions<SessionInactivityOptions> sessionInactivityOptionsAccessor,
        IServiceProvider serviceProvider,
        TimeProvider timeProvider)
    {
        _connectionMap = connectionMap;
        _logger = logger;
        _serviceProvider = serviceProvider;
        _timeProvider = timeProvider;
        _sessionInactivityOptions = sessionInactivityOptionsAccessor.Value;
    }

    public async ValueTask Execute(IJobExecutionContext context, CancellationToken cancellationToken = default)
    {
        // Returns before touching the database when the check is disabled.
        if (!_sessionInactivityOptions.InactiveSessionCheckEnabled) { return; }

        try
        {
            // The cutoff is now minus the configured age: with a 30-minute age at 12:00 UTC,
            // sessions last active before 11:30 qualify. The option is dereferenced with !, so it
            // must be set whenever the check is enabled.
            var maxCheckDate = _timeProvider.GetUtcNow().DateTime.AddSeconds(-_sessionInactivityOptions.InactiveSessionCheckSessionsOlder!.Value.TotalSeconds);

            // The context comes from a new scope, which is disposed together with the context at
            // the end of the run.
            await using var serviceScope = _serviceProvider.CreateAsyncScope();
            await using var dbContext = serviceScope.ServiceProvider.GetRequiredService<SessionsDbContext>();

            var sessionsToDelete = await dbContext.Sessions.Where(s => s.LastActivity < maxCheckDate).ToArrayAsync(cancellationToken);
            // Stale sessions that still have open connections are kept. Connection counts live
            // only in memory, so this filter runs after the query and not inside it.
            sessionsToDelete = [.. sessionsToDelete.Where(s => _connectionMap.GetSessionConnectionCount(s.SessionId) == 0)];

            // Skips the save and the logging when nothing qualifies.
            if (sessionsToDelete.Length > 0)
            {
                dbContext.RemoveRange(sessionsToDelete);
                await dbContext.SaveChangesAsync(cancellationToken);
                LogDeletedSessions(sessionsToDelete);
            }
        } 
        catch(Exception ex)
        {
            // Errors end the run here after logging, so a failing run does not propagate out of
            // the job.
            _logger.LogError(ex, "Unhandled error");
        }
    }

    /// <summary>
    /// Logs the total first, then one entry per deleted session id.
    /// </summary>
    private void LogDeletedSessions(IEnumerable<Session> deletedSessions)
    {
        _logger.LogInformation("Deleted session count: {Count}", deletedSessions.Count());
        foreach (var session in deletedSessions )
        {
            _logger.LogInformation("Deleted session: [SessionId = {SessionId}]", session.SessionId);
        }
    }
}
