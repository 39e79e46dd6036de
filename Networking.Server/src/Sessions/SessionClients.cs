/*
 * Tracks the clients of a session, mapping each client id to its connection and the UTC time it
 * joined. Ids are unique keys, while connections are found by linear scan: by reference in
 * GetClientIdFor and by Equals in IsRegistered. The connection lists are copied into arrays, so
 * callers can iterate them while clients are added or removed.
 */
using System.Collections.Concurrent;
using System.Text;
using Microsoft.Extensions.Logging;
using Networking.Connection;

namespace Networking.Server.Sessions;

public class SessionClients
{
    private readonly ILogger _logger;

    public SessionClients(ILogger<SessionClients> logger)
    {
        _logger = logger;
    }
    
    public int Count => _sessionClients.Count;
    private readonly ConcurrentDictionary<string, SessionClient> _sessionClients = new(StringComparer.Ordinal);

    public bool IsRegistered(string clientId)
    {
        return _sessionClients.ContainsKey(clientId);
    }
    
    public bool IsRegistered(IClientConnection clientConnection)
    {
        // Builds a throwaway SessionClient only for comparison; its Equals looks at the connection
        // alone, so the join date it receives does not matter.
        return _sessionClients.Values.Contains(new SessionClient(clientConnection));
    }

    /// <summary>
    /// Adding an id already present returns false and keeps the existing connection and join date.
    /// </summary>
    public bool Add(string clientId, IClientConnection clientConnection)
    {
        if (!_sessionClients.ContainsKey(clientId))
        {
            _sessionClients.TryAdd(clientId, new SessionClient(clientConnection));
            _logger.LogDebug("Session client added: {ClientId}", clientId);
            return true;
        }

        _logger.LogDebug("Session client already added");
        return false;
    }

    public IClientConnection? GetClientConnection(string clientId)
    {
        return GetSessionClient(clientId)?.ClientConnection;
    }
    
    public DateTime? GetClientJoinDate(string clientId)
    {
        return GetSessionClient(clientId)?.Date;
    }
    
    public string? GetClientIdFor(IClientConnection clientConnection)
    {
        // When nothing matches, FirstOrDefault returns a default pair whose Key is null, which
        // callers treat as not found. == on the interface type compares references.
        return _sessionClients
            .FirstOrDefault(x => x.Value.ClientConnection == clientConnection)
            .Key;
    }

    /// <summary>
    /// Swaps the connection but keeps the original join date, so a reconnect does not reset the
    /// stay measured when the client leaves. Returns false for an unknown id.
    /// </summary>
    public bool UpdateClientConnection(string clientId, IClientConnection clientConnection)
    {
        if (_sessionClients.TryGetValue(clientId, out var sessionClient))
        {
            _sessionClients[clientId] = new SessionClient(clientConnection, sessionClient.Date);
            return true;
        }

        return false;
    }

    public IEnumerable<IClientConnection> GetClientConnections()
    {
        return _sessionClients.Values.Where(v => v.ClientConnection != null).Select(v => v.ClientConnection).ToArray();
    }
    
    public IEnumerable<IClientConnection> GetClientConnections(IEnumerable<string> clientIds)
    {
        // clientIds is scanned once per client with ordinal comparison; ids not in the session are
        // ignored.
        return _sessionClients.Where(kvp => kvp.Value.ClientConnection != null && clientIds.Contains(kvp.Key, StringComparer.Ordinal)).Select(kvp => kvp.Value.ClientConnection).ToArray();
    }

    public IEnumerable<IClientConnection> GetClientConnectionsExcept(IEnumerable<string> clientIds)
    {
        return _sessionClients.Where(kvp => kvp.Value.ClientConnection != null && !clientIds.Contains(kvp.Key, StringComparer.Ordinal)).Select(kvp => kvp.Value.ClientConnection).ToArray();
    }
    
    public IEnumerable<string> GetClientIds()
    {
        return _sessionClients.Keys;
    }

    public bool Remove(string clientId)
    {
        if (_sessionClients.TryRemove(clientId, out _))
        {
            _logger.LogDebug("Remove {ClientId} from session", clientId);
            return true;
        }

        _logger.LogDebug("Couldn't remove {ClientId} from session", clientId);
        return false;
    }

    public void Clear()
    {
        _sessionClients.Clear();
    }

    public override string ToString()
    {
        var stringBuilder = new StringBuilder();

        stringBuilder.Append("Session clients: ").Append(_sessionClients.Count).AppendLine();
        stringBuilder.AppendLine("Registered SessionClients map:");
        foreach (var kvp in _sessionClients)
        {
            stringBuilder.Append(kvp.Key).Append(" -> ").AppendLine(kvp.Value.ClientConnection?.Connection?.Endpoint);
        }

        return stringBuilder.ToString();
    }
    
    /// <summary>
    /// Returns null for an unknown id; the nullable wrapper lets callers use ?. on a struct.
    /// </summary>
    private SessionClient? GetSessionClient(string clientId)
    {
        if (!_sessionClients.TryGetValue(clientId, out var sessionClient))
            return null;

        return sessionClient;
    }
    
    /// <summary>
    /// Value type stored in the dictionary. Equality and hash use only the connection and ignore
    /// Date.
    /// </summary>
    private readonly struct SessionClient
    {
        public IClientConnection ClientConnection { get; }
        public DateTime Date { get; }
    
        public SessionClient(IClientConnection clientConnection)
            :this(clientConnection, DateTime.UtcNow)
        {
        }

        public SessionClient(IClientConnection clientConnection, DateTime date)
        {
            ClientConnection = clientConnection;
            Date = date;
        }

        public override int GetHashCode()
        {
            // Hash is 0 for a null connection, consistent with Equals treating two null
            // connections as equal.
            return ClientConnection?.GetHashCode() ?? 0;
        }

        public override bool Equals(object? obj)
        {
            if (obj is SessionClient other)
                return Equals(other.ClientConnection, ClientConnection);

            return false;
        }
    }
}
