/*
 * In-memory registry of WebSockets keyed by ordinal, case-sensitive connection id, backed by a
 * ConcurrentDictionary so concurrent adds and removes need no extra locking.
 */
using System.Collections.Concurrent;
using System.Net.WebSockets;

namespace Lorronix.Library.Services.Communication.WebSockets;

internal sealed class WebSocketsConnectionService : IWebSocketsConnectionService
{
    private readonly ConcurrentDictionary<string, WebSocket> _connectionMap = new(StringComparer.Ordinal);

    public bool Add(string connectionId, WebSocket webSocket)
    {
        // Returns false and keeps the existing socket when the id is already registered.
        return _connectionMap.TryAdd(connectionId, webSocket);
    }

    public bool Contains(string connectionId)
    {
        return _connectionMap.ContainsKey(connectionId);
    }

    public IEnumerable<WebSocket> Get()
    {
        return _connectionMap.Values;
    }

    public WebSocket Get(string connectionId)
    {
        // Throws KeyNotFoundException for an unknown id; WebSocketServerMessageSender checks
        // Contains first.
        return _connectionMap[connectionId];
    }

    public IEnumerable<WebSocket> Get(IEnumerable<string> excludedConnectionIds)
    {
        // Each entry scans the exclusion list with ordinal comparison, and the result is copied to
        // an array.
        return _connectionMap.Where(c => !excludedConnectionIds.Contains(c.Key, StringComparer.Ordinal)).Select(c => c.Value).ToArray();
    }

    public bool Remove(string connectionId)
    {
        return _connectionMap.TryRemove(connectionId, out _);
    }
}
