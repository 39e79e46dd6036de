using Networking.Messages;

namespace Networking.Server.Persistence;

/// <summary>
/// A stored message plus the rules deciding which clients receive it.
/// </summary>
public class SavedMessage
{
    public SavedMessage(byte[] messageBytes, long creationTimeMs, IEnumerable<string> targetClientIds, IEnumerable<string> excludedClientIds)
    {
        MessageBytes = messageBytes;
        CreationTimeMs = creationTimeMs;
        TargetClientIds = targetClientIds;
        ExcludedClientIds = excludedClientIds;
    }

    public byte[] MessageBytes { get; set; }

    public long CreationTimeMs { get; set; }

    public IEnumerable<string> TargetClientIds { get; set; }

    public IEnumerable<string> ExcludedClientIds { get; set; }

    /// <summary>
    /// Determines whether the user is a target of this SavedMessage based on the target and excluded client ids.
    /// </summary>
    /// <param name="clientId">The client id to query for.</param>
    /// <returns>true if the target and excluded collection contain the client id, false otherwise.</returns>
    public bool IsMessageTarget(string clientId)
    {
        // Exclusion wins over targeting. With no targets and excluded {"b"}, client "a" is a
        // target but "b" is not.
        return ContainsTargetClientId(clientId) && !ContainsExcludedClientId(clientId);
    }

    /// <summary>
    /// Determines whether the client id is a target of this SavedMessage based on only the target client ids.
    /// </summary>
    /// <param name="clientId">The client id to query for.</param>
    /// <returns>true if the target collection contains the client id, false otherwise.</returns>
    /// <remarks>Also returns true if the target client id list is null or empty.</remarks>
    public bool ContainsTargetClientId(string clientId)
    {
        // A null or empty target list means every client is targeted.
        if (TargetClientIds == null || !TargetClientIds.Any())
        {
            return true;
        }

        // Ordinal comparison is case-sensitive, so "Client" does not match "client".
        return TargetClientIds.Contains(clientId, StringComparer.Ordinal);
    }

    /// <summary>
    /// Determines whether the client id is a target of this SavedMessage based on only the excluded client ids.
    /// </summary>
    /// <param name="clientId">The client id to query for.</param>
    /// <returns>true if the excluded collection contains the client id, false otherwise.</returns>
    /// <remarks>Also returns false if the excluded client id list is null or empty.</remarks>
    public bool ContainsExcludedClientId(string clientId)
    {
        // A null or empty exclusion list excludes no client.
        if (ExcludedClientIds == null || !ExcludedClientIds.Any())
        {
            return false;
        }

        return ExcludedClientIds.Contains(clientId, StringComparer.Ordinal);
    }
}
