/*
 * Keeps the server's list of sessions behind a lock, reports each add and removal to analytics,
 * and removes sessions that have been left without clients after a delay. When a client
 * disconnects, RemoveFromAllSessions takes it out of every session that contains it and starts a
 * cleanup check for each one. An empty session waits the configured number of seconds, then has
 * its objects cleaned up and is removed, unless AddClientToSession adds a client first and cancels
 * the wait. Load replaces the whole list from persistence, and Save writes a snapshot of it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking.Connection;
using Networking.Server.Analytics;
using Networking.Server.Configuration;
using Networking.Server.Persistence;

namespace Networking.Server.Sessions;

/// <summary>
/// Control all sessions within the server
/// </summary>
internal sealed class SessionManager(
    IAnalyticsService analyticsService,
    ISessionsPersistenceService sessionsPersistenceService,
    IOptions<SessionsConfiguration> sessionsConfigurationAccessor,
    ILogger<SessionManager> logger)
    : ISessionManager
{
    private readonly IAnalyticsService _analyticsService = analyticsService;
    private readonly ISessionsPersistenceService _sessionsPersistenceService = sessionsPersistenceService;
    private readonly ILogger<SessionManager> _logger = logger;
    private readonly List<ISession> _sessions = [];
    /// <summary>
    /// Read once at construction and counted in seconds, since DelayedRemoveSession multiplies it
    /// by 1000 for Task.Delay; for example, 30 gives a 30000 ms wait.
    /// </summary>
    private readonly int _sessionRemovalTimeout = sessionsConfigurationAccessor.Value.SessionRemovalTimeout;
    /// <summary>
    /// Maps each empty session waiting for removal to the source that cancels its delay; having a
    /// key here stops a second timer from starting for the same session.
    /// </summary>
    private readonly IDictionary<ISession, CancellationTokenSource> _sessionsBeingDestroyed =
        new ConcurrentDictionary<ISession, CancellationTokenSource>();

    /// <summary>
    /// Add a single session to the manager class.
    /// </summary>
    public void AddSession(ISession session)
    {
        lock (_sessions)
        {
            _sessions.Add(session);
        }
        _analyticsService.SessionAdded(session.SessionId);
    }

    /// <summary>
    /// Remove a single session from the manager class.
    /// </summary>
    public void RemoveSession(ISession session)
    {
        lock (_sessions)
        {
            _sessions.Remove(session);
        }

        // Lifetime reported to analytics, measured in UTC from the session's Date to the moment of
        // removal.
        var diff = DateTime.UtcNow - session.Date;
        _analyticsService.SessionRemoved(session.SessionId, diff);
    }

    /// <inheritdoc />
    public IEnumerable<ISession> GetSessions()
    {
        lock (_sessions)
        {
            // Returns a copy, so callers can enumerate it without holding the lock while sessions
            // are added or removed.
            return _sessions.ToArray();
        }
    }

    /// <inheritdoc />
    public ISession GetSessionById(string sessionId)
    {
        lock (_sessions)
        {
            // List.Find returns null when no session has this exact, case-sensitive id.
            return _sessions.Find(s => s.SessionId.Equals(sessionId, StringComparison.Ordinal));
        }
    }

    /// <inheritdoc />
    public ISession GetSessionForClient(IClientConnection clientConnection)
    {
        lock (_sessions)
        {
            return _sessions.Find(s => s.SessionClients.IsRegistered(clientConnection));
        }
    }

    /// <inheritdoc />
    public void RemoveFromAllSessions(IClientConnection clientConnection)
    {
        ISession[] sessionsToCheckForCleanup;
        lock (_sessions)
        {
            // Matches are collected under the lock, but the per-session work below runs outside
            // it, because RemoveSession takes the same lock.
            sessionsToCheckForCleanup = _sessions.Where(session => session.Contains(clientConnection)).ToArray();
        }
        foreach (var session in sessionsToCheckForCleanup)
        {
            session.RemoveFromSession(clientConnection, out _);
            CheckCleanupSession(session);
        }
    }

    public void CheckCleanupSession(ISession session)
    {
        // The check is started without being awaited, so this method returns before any removal
        // delay has passed.
        InternalCheckCleanupSession(session).Forget(_logger);
    }

    private async Task InternalCheckCleanupSession(ISession session)
    {
        if (session.ClientsCount == 0 && !_sessionsBeingDestroyed.ContainsKey(session))
        {
            var cancellationTokenSource = new CancellationTokenSource();
            _sessionsBeingDestroyed.Add(session, cancellationTokenSource);

            try
            {
                await DelayedRemoveSession(session, cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Removes the entry only if it still holds this same source, so a newer entry
                // registered after a cancel is not dropped.
                _sessionsBeingDestroyed.Remove(new KeyValuePair<ISession, CancellationTokenSource>(session, cancellationTokenSource));
            }
        }

        _logger.LogDebug("Remaining session count: {Count}", _sessions.Count);
    }

    internal void AddClientToSession(ISession session, string clientId, IClientConnection clientConnection)
    {
        session.SessionClients.Add(clientId, clientConnection);
        if(_sessionsBeingDestroyed.TryGetValue(session, out var cancellationTokenSource))
        {
            // Cancelling makes Task.Delay throw OperationCanceledException, which the cleanup
            // check catches, so the session is kept.
            cancellationTokenSource.Cancel();
            _sessionsBeingDestroyed.Remove(session);
        }
    }

    private async Task DelayedRemoveSession(ISession session, CancellationToken cancellationToken)
    {

        await Task.Delay(_sessionRemovalTimeout * 1000, cancellationToken);
        // Session objects are cleaned up before the session leaves the list and its removal is
        // reported.
        session.CleanupSessionObjects();
        RemoveSession(session);
    }

    /// <inheritdoc />
    public async Task Load(Stream stream)
    {
        var sessions = await _sessionsPersistenceService.Load(stream);

        lock (_sessions)
        {
            // Clearing and refilling happen under one lock, so readers never see a partly loaded
            // list.
            _sessions.Clear();
            _sessions.AddRange(sessions);
        }
    }

    /// <inheritdoc />
    public async Task Save(Stream stream)
    {
        List<ISession> snapshot;
        lock (_sessions)
        {
            // The copy is taken under the lock so the awaited save can run without holding it.
            snapshot = _sessions.ToList();
        }
        await _sessionsPersistenceService.Save(snapshot, stream);
    }
}
