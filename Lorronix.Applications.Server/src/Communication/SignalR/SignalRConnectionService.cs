/*
 * Keeps a thread-safe set of connection ids in a dictionary whose bool values are ignored; ids
 * compare ordinally, Add reports false for a duplicate and Remove false for an unknown id.
 */
using System.Collections.Concurrent;
using StringComparer = System.StringComparer;

namespace Lorronix.Applications.Server.Communication.SignalR;

internal sealed class SignalRConnectionService : ISignalRConnectionService
{
    private readonly ConcurrentDictionary<string, bool> _connectionMap = new(StringComparer.Ordinal);

    public bool Add(string connectionId)
    {
        return _connectionMap.TryAdd(connectionId, true);
    }

    public bool Contains(string connectionId)
    {
        return _connectionMap.ContainsKey(connectionId);
    }

    public bool Remove(string connectionId)
    {
        return _connectionMap.TryRemove(connectionId, out _);
    }
}
