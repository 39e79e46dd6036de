/*
 * Helpers over parameter dictionaries that wrap plain values in MessageParam<T>, relying on its
 * value-based equality and hashing. GetValue only matches keys stored as MessageParam<int>, and
 * SetValue stores keys that way, so the two pair up.
 */
using System.Linq;

namespace Networking.Messages;

public static class MessageParamDictionaryExtensions
{
    public static bool ContainsKey<T>(this IDictionary<MessageParam, MessageParam> dictionary, T key)
    {
        return dictionary.ContainsKey(new MessageParam<T> { Value = key });
    }

    public static bool ContainsValue<T>(this IDictionary<MessageParam, MessageParam> dictionary, T value)
    {
        // Scans every entry, so the cost grows with the dictionary's size.
        return dictionary.Any(kvp => kvp.Value.Equals(new MessageParam<T> { Value = value }));
    }

    public static T? GetValue<T>(this IDictionary<MessageParam, MessageParam> dictionary, int key)
    {
        if (dictionary.Any(kv => kv.Key is MessageParam<int> param && param.Value == key))
        {
            // When the stored value is not a MessageParam<T>, the as-cast yields null, and reading
            // Value throws NullReferenceException.
            return (dictionary.FirstOrDefault(kv => kv.Key is MessageParam<int> param && param.Value == key)
                .Value as MessageParam<T>)!.Value;
        }

        return default;
    }

    public static void SetValue<T>(this IDictionary<MessageParam, MessageParam> dictionary, int key, T value)
    {
        // Add rejects a key that is already present, so setting the same int key twice throws.
        dictionary.Add(new MessageParam<int> { Value = key }, new MessageParam<T> { Value = value });
    }
}
