using System.Collections;
using System.Globalization;

namespace Lorronix.Library.Core.Utilities;

/// <summary>
/// Flattens an object's public properties into "TypeName.Property" keys, the form the configuration
/// dialog groups by (text before the first '.').
/// </summary>
public static class ObjectTools
{
    public static void ReadProperties(object? source, IDictionary<string, string> data)
    {
        if (source is null)
        {
            return;
        }

        string typeName = source.GetType().Name;
        foreach (var property in source.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
        {
            data[typeName + "." + property.Name] = property.GetValue(source) switch
            {
                null => string.Empty,
                string text => text,
                IEnumerable items => string.Join(", ", items.Cast<object?>().Select(i => Convert.ToString(i, CultureInfo.InvariantCulture))),
                var value => Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty,
            };
        }
    }
}
