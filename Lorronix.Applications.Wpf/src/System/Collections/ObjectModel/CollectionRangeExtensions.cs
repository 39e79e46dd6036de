namespace System.Collections.ObjectModel;

/// <summary>
/// Adds several items to a collection, one by one, so that an observable collection notifies each.
/// </summary>
internal static class CollectionRangeExtensions
{
    public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            collection.Add(item);
        }
    }
}
