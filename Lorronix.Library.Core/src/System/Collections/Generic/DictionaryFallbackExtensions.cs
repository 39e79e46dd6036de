// ReSharper disable once CheckNamespace
namespace System.Collections.Generic;

public static class DictionaryFallbackExtensions
{
    /// <summary>Looks up <paramref name="key" />, else <paramref name="fallbackKey" />.</summary>
    public static bool TryGetValue<TValue>(this IDictionary<string, TValue> dictionary, string key, string fallbackKey, out TValue? value)
        => dictionary.TryGetValue(key, out value) || dictionary.TryGetValue(fallbackKey, out value);
}
