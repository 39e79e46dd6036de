// Stand-in for Prism (not served): the key/value bag behind navigation and dialog parameters.
using System.Collections;

namespace Prism.Common;

public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object?>>
{
    private readonly List<KeyValuePair<string, object?>> _entries = [];

    public void Add(string key, object? value) => _entries.Add(new(key, value));

    public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

    /// <summary>The first value under the key, or default when the key is absent or holds another type.</summary>
    public T GetValue<T>(string key) => TryGetValue<T>(key, out var value) ? value : default!;

    public bool TryGetValue<T>(string key, out T value)
    {
        foreach (var entry in _entries)
        {
            if (entry.Key == key && entry.Value is T typed)
            {
                value = typed;
                return true;
            }
        }

        value = default!;
        return false;
    }

    public IEnumerator<KeyValuePair<string, object?>> GetEnumerator() => _entries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
