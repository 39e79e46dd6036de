/*
 * Stores message routing data in a metadata dictionary keyed by integer parameters, and offers
 * accessors for target clients, excluded clients and the message id. Each public accessor passes a
 * fixed MessageConstants key to a private helper. Client id lists are packed into one
 * '$'-separated string on set and split back on get. Every lookup builds a fresh MessageParam<int>
 * key, so finding an entry depends on how MessageParam compares keys.
 */
using System;
using System.Collections.Generic;

namespace Networking.Messages;

public abstract class Message : IMessage
{
    /// <summary>
    /// Starts as an empty dictionary, so the accessors can write without a null check. If the
    /// setter assigns null, every accessor throws NullReferenceException.
    /// </summary>
    public IDictionary<MessageParam, MessageParam> Metadata { get; set; } = new Dictionary<MessageParam, MessageParam>();
}

public static class MessageExtensions
{
    public static IEnumerable<string> GetTargetClientIds(this Message message)
    {
        return message.GetClientIds(MessageConstants.TargetClientIdsKey);
    }

    public static void SetTargetClientIds(this Message message, IEnumerable<string> targetClientIds)
    {
        message.SetClientIds(MessageConstants.TargetClientIdsKey, targetClientIds);
    }

    public static IEnumerable<string> GetExcludedClientIds(this Message message)
    {
        return message.GetClientIds(MessageConstants.ExcludedClientIdsKey);
    }

    public static void SetExcludedClientIds(this Message message, IEnumerable<string> excludedClientIds)
    {
        message.SetClientIds(MessageConstants.ExcludedClientIdsKey, excludedClientIds);
    }

    public static string GetMessageId(this Message message)
    {
        // The private overload returns null when no id entry exists, and the null-forgiving
        // operator passes that null through unchanged.
        return message.GetMessageId(MessageConstants.MessageIdKey)!;
    }

    public static void SetMessageId(this Message message, string messageId)
    {
        message.SetMessageId(MessageConstants.MessageIdKey, messageId);
    }

    private static string[] GetClientIds(this Message message, int key)
    {
        if (message.Metadata.TryGetValue(new MessageParam<int> { Value = key }, out MessageParam? clientIds))
        {
            string? ids = clientIds.UntypedValue.ToString();
            // Example: setting ["a", "b"] stores "a$b", which splits back to ["a", "b"]. An empty
            // list stores "", which returns an empty array rather than [""]. An id that contains
            // '$' comes back as several ids.
            return string.IsNullOrEmpty(ids) ? Array.Empty<string>() : ids.Split('$');
        }

        return Array.Empty<string>();
    }

    private static void SetClientIds(this Message message, int key, IEnumerable<string> clientIds)
    {
        // Overwrites any existing entry for the key. The list is stored as one string value, and
        // the getter reads it back through UntypedValue.ToString().
        message.Metadata[new MessageParam<int> { Value = key }] = new MessageParam<string> { Value = string.Join('$', clientIds) };
    }

    private static string? GetMessageId(this Message message, int key)
    {
        return message.Metadata.TryGetValue(new MessageParam<int> { Value = key }, out MessageParam? id) ? id.UntypedValue.ToString() : null;
    }

    private static void SetMessageId(this Message message, int key, string messageId)
    {
        message.Metadata[new MessageParam<int> { Value = key }] = new MessageParam<string> { Value = messageId };
    }
}
