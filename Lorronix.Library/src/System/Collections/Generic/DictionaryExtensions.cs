/*
 * Returns a new dictionary holding every source entry plus the target entries whose keys source
 * lacks, so source wins and neither input changes.
 */
using System.Linq;

namespace System.Collections.Generic;

public static class DictionaryExtensions
{
    public static IDictionary<TKey, TValue> Merge<TKey, TValue>(
            this IDictionary<TKey, TValue> source,
            ICollection<KeyValuePair<TKey, TValue>> target)
    {
        return source
            .Concat(target.Where(kvp => !source.ContainsKey(kvp.Key)))
            .ToDictionary(x => x.Key, x => x.Value);
    }
}
