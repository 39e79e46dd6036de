/*
 * Saved form of an object's behaviour, with saved messages grouped by integer key and empty by
 * default.
 */
using System.Collections.Concurrent;

namespace Networking.Server.Persistence;

public class SessionBehaviour
{
    public string BehaviourId { get; set; }

    public PersistenceType PersistType { get; set; }

    public ConcurrentDictionary<int, IEnumerable<SavedMessage>> SavedMessages { get; set; } = [];
}
