/*
 * Stores the messages saved for one behaviour, grouped by message type, according to its
 * persistence type. All appends every message, Last keeps only the newest per type, and any other
 * type stores nothing. Each per-type value is a ConcurrentQueue created by SaveMessage, which the
 * casts rely on.
 */
using System.Collections.Concurrent;
using Networking.Server.Persistence;

namespace Networking.Server.Sessions;

public class SessionBehaviour
{
    public string BehaviourId { get; set; }
    public PersistenceType PersistType { get; set; }
    public ConcurrentDictionary<int, IEnumerable<SavedMessage>> SavedMessages { get; set; } = new();

    public SessionBehaviour(string behaviourId, PersistenceType persistType)
    {
        BehaviourId = behaviourId;
        PersistType = persistType;
    }

    public void SaveMessage(int messageType, SavedMessage message)
    {
        // Last keeps a single message per type: the queue is emptied before the new message is
        // added.
        if (PersistType == PersistenceType.Last)
        {
            // remove all the old ones
            if (SavedMessages.TryGetValue(messageType, out var savedMessages))
            {
                ((ConcurrentQueue<SavedMessage>)savedMessages).Clear();
            }
        }

        // TryAdd does nothing when a queue for the type already exists, so the message is enqueued
        // into the existing, possibly just cleared, queue.
        if (PersistType == PersistenceType.All || PersistType == PersistenceType.Last)
        {
            SavedMessages.TryAdd(messageType, new ConcurrentQueue<SavedMessage>());
            ((ConcurrentQueue<SavedMessage>)SavedMessages[messageType]).Enqueue(message);
        }
    }
}
