/*
 * Keeps a two-way map between string ids and integers in two concurrent dictionaries, which each
 * register and unregister updates together. Lookups return -1 or null when a key is missing. Each
 * dictionary call is thread-safe on its own, but the two dictionaries are updated one after the
 * other, so a concurrent reader can briefly see a pair in only one direction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace Networking.Serialization;

public class GuidToIntTranslation
{
    public const int IntNotFoundValue = -1;
    public const string GuidNotFoundValue = null!;

    private readonly ILogger<GuidToIntTranslation> _logger;
    private readonly ConcurrentDictionary<string, int> _idsToInts = new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<int, string> _intsToIds = new();

    public GuidToIntTranslation(ILogger<GuidToIntTranslation> logger)
    {
        _logger = logger;
    }

    public bool Contains(string id)
    {
        return _idsToInts.ContainsKey(id);
    }

    public bool Contains(int id)
    {
        return _intsToIds.ContainsKey(id);
    }

    public void Register(string id, int intId)
    {
        // TryAdd leaves an existing key untouched. Registering "a" -> 1 and then "a" -> 2 keeps
        // "a" -> 1, but still adds 2 -> "a" to the reverse map.
        _idsToInts.TryAdd(id, intId);
        _intsToIds.TryAdd(intId, id);
        _logger.LogDebug("Register: {Id} -> {IntId}", id, intId);
    }

    public void Unregister(string id)
    {
        // Looks up the paired integer first so that both directions can be removed. An unknown id
        // changes nothing and logs nothing.
        if (_idsToInts.TryGetValue(id, out int intId))
        {
            _intsToIds.TryRemove(intId, out _);
            _idsToInts.TryRemove(id, out _);
            _logger.LogDebug("Unregister: {Id} -> {IntId}", id, intId);
        }
    }

    public void Unregister(int id)
    {
        if (_intsToIds.TryGetValue(id, out string? guid))
        {
            _idsToInts.TryRemove(guid, out _);
            _intsToIds.TryRemove(id, out _);
            _logger.LogDebug("Unregister: {Guid} -> {Id}", guid, id);
        }
    }

    public int GetIntForGuid(string id)
    {
        return _idsToInts.TryGetValue(id, out int result) ? result : IntNotFoundValue;
    }

    public string? GetGuidForInt(int id)
    {
        return _intsToIds.TryGetValue(id, out string? result) ? result : GuidNotFoundValue;
    }

    public IEnumerable<KeyValuePair<int, string>> GetMap()
    {
        // Returns a snapshot array, so later registrations do not change what the caller
        // enumerates.
        return _intsToIds.ToArray();
    }

    public void Clear()
    {
        _idsToInts.Clear();
        _intsToIds.Clear();
        _logger.LogDebug("Clear");
    }
}
