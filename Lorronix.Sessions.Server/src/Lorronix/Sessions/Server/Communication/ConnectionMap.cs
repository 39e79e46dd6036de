/*
 * Keeps an in-memory index of live connections grouped by organization id and then session id,
 * each session holding a list of UserConnection entries. Adding builds missing levels on demand,
 * and removing prunes a session and then its organization once they are empty, while the count and
 * lookup methods scan that tree. Every public method runs under one shared lock, which also guards
 * the plain inner lists; the concurrent dictionaries alone would not make list changes or
 * multi-step scans atomic.
 */
using System.Collections.Concurrent;

namespace Lorronix.Sessions.Server.Communication;

internal sealed class ConnectionMap : IConnectionMap
{
    /// <summary>
    /// The outer key is the organization id and the inner key the session id; both compare
    /// ordinally, so ids that differ only in case are separate entries.
    /// </summary>
    private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, ICollection<UserConnection>>> _organizations =
        new(StringComparer.Ordinal);

    private readonly object _lock = new();

    public int GetOrganizationConnectionCount(string organizationId, string clientId)
    {
        lock (_lock)
        {
            if (_organizations.TryGetValue(organizationId, out var sessions))
            {
                // Counts only connections whose ClientId matches, summed over every session of the
                // organization; an unknown organization gives 0.
                return sessions.Sum(c => c.Value.Count(u => u.ClientId.Equals(clientId, StringComparison.Ordinal)));
            }

            return 0;
        }
    }

    public IEnumerable<string> GetSessionConnectionsIds(string sessionId)
    {
        lock (_lock)
        {
            // Session ids are matched across all organizations, so a session id present under two
            // organizations contributes the connections of both. The ToList snapshot is taken
            // inside the lock, so callers can enumerate it after the lock is released.
            return _organizations.SelectMany(c => c.Value)
                .Where(c => c.Key.Equals(sessionId, StringComparison.Ordinal))
                .SelectMany(c => c.Value)
                .Select(u => u.ConnectionId)
                .ToList();
        }
    }

    public int GetSessionConnectionCount(string sessionId)
    {
        lock (_lock)
        {
            return _organizations.SelectMany(c => c.Value)
                .Where(c => c.Key.Equals(sessionId, StringComparison.Ordinal))
                .Sum(c => c.Value.Count);
        }
    }

    public int GetSessionConnectionCount(string sessionId, string clientId)
    {
        lock (_lock)
        {
            return _organizations.SelectMany(c => c.Value)
                .Where(c => c.Key.Equals(sessionId, StringComparison.Ordinal))
                .Sum(c => c.Value.Count(u => u.ClientId.Equals(clientId, StringComparison.Ordinal)));
        }
    }

    public (UserConnection, string, string) GetConnection(string connectionId)
    {
        lock (_lock)
        {
            foreach (var orgKeyValue in _organizations)
            {
                var organizationId = orgKeyValue.Key;
                foreach (var sessionKeyVal in orgKeyValue.Value)
                {
                    var sessionId = sessionKeyVal.Key;

                    // Returns the first match in dictionary enumeration order, together with the
                    // organization and session ids it sits under.
                    var connection = sessionKeyVal.Value.FirstOrDefault(c => c.ConnectionId.Equals(connectionId, StringComparison.Ordinal));

                    if (connection != null)
                    {
                        return (connection, organizationId, sessionId);
                    }
                }
            }
        }

        // Reached when no session holds the id; Disconnect catches this InvalidOperationException.
        throw new InvalidOperationException($"User connection not found: {connectionId}");
    }

    public void AddConnection(string connectionId, string organizationId, string sessionId, string userId, string clientId)
    {
        lock (_lock)
        {
            AddOrRemoveConnection(connectionId, organizationId, sessionId, userId, clientId, true);
        }
    }

    public void RemoveConnection(string connectionId, string organizationId, string sessionId, string userId, string clientId)
    {
        lock (_lock)
        {
            AddOrRemoveConnection(connectionId, organizationId, sessionId, userId, clientId, false);
        }
    }

    private void AddOrRemoveConnection(string connectionId, string organizationId, string sessionId, string userId,
        string clientId, bool add)
    {
        if (!_organizations.TryGetValue(organizationId, out var sessions))
        {
            sessions = new ConcurrentDictionary<string, ICollection<UserConnection>>(StringComparer.Ordinal);
            _organizations.TryAdd(organizationId, sessions);
        }

        if (!sessions.TryGetValue(sessionId, out var connections))
        {
            connections = new List<UserConnection>();
            sessions.TryAdd(sessionId, connections);
        }

        if (add)
        {
            // An entry matching on connection, user and client id together is not added twice, so
            // a repeated add leaves a single entry.
            var connection = connections.FirstOrDefault(u =>
                u.ConnectionId.Equals(connectionId, StringComparison.Ordinal) &&
                u.UserId.Equals(userId, StringComparison.Ordinal) &&
                u.ClientId.Equals(clientId, StringComparison.Ordinal));

            if (connection is null)
            {
                // Date records the UTC time of the add, which Disconnect later subtracts from the
                // current time to get the session duration.
                connections.Add(new UserConnection(connectionId, clientId, userId, DateTime.UtcNow));
            }
        }
        else
        {
            // First throws InvalidOperationException if no entry matches all three ids.
            var connection = connections.First(u =>
                u.ConnectionId.Equals(connectionId, StringComparison.Ordinal) &&
                u.UserId.Equals(userId, StringComparison.Ordinal) &&
                u.ClientId.Equals(clientId, StringComparison.Ordinal));
            
            connections.Remove(connection);

            // Remove the session if there are no connections
            if (connections.Count == 0)
            {
                // Example: if organization A has sessions S1 and S2, removing the last connection
                // of S1 drops S1 but keeps A, because S2 is still present.
                sessions.Remove(sessionId, out _);

                // Remove the organization if there are no connections
                if (sessions.IsEmpty)
                {
                    _organizations.Remove(organizationId, out _);
                }
            }
        }
    }
}
