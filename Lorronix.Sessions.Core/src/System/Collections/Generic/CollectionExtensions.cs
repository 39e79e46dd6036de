using System.Security.Cryptography;

namespace System.Collections.Generic;

public static class CollectionExtensions
{
    /// <summary>
    /// Returns a cryptographically random element from the collection.
    /// </summary>
    public static T GetRandom<T>(this IEnumerable<T> list)
    {
        T[] values = list.ToArray();
        // An empty collection throws, because GetInt32 needs an upper bound above zero.
        return values[RandomNumberGenerator.GetInt32(list.Count())];
    }
}
