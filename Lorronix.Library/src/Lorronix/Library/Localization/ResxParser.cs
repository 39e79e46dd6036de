using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Lorronix.Library.Localization;

/// <summary>
/// Reads the strings of the .resx files the loaded assemblies embed (the resources named "&lt;Namespace&gt;.Resources.&lt;Name&gt;")
/// for the current UI culture, falling back per key to the parent and neutral cultures. Keys are "&lt;Name&gt;_&lt;Key&gt;",
/// e.g. "General_Ok"; where two assemblies hold the same key, the first loaded wins.
/// </summary>
public static class ResxParser
{
    private const string ResourcesExtension = ".resources";
    private const string ResourcesNamespace = "Resources";

    public static IDictionary<string, string> Parse()
    {
        CultureInfo cultureInfo = CultureInfo.CurrentUICulture;
        Dictionary<string, string> strings = new(StringComparer.Ordinal);
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(assembly => !assembly.IsDynamic))
        {
            foreach (string resourceName in assembly.GetManifestResourceNames().Where(name => name.EndsWith(ResourcesExtension, StringComparison.Ordinal)))
            {
                string[] nameParts = resourceName[..^ResourcesExtension.Length].Split('.');
                if (nameParts.Length < 2 || nameParts[^2] != ResourcesNamespace)
                {
                    continue;
                }

                ResourceManager resourceManager = new(string.Join('.', nameParts), assembly);
                ResourceSet? neutralSet = resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false);
                foreach (DictionaryEntry entry in neutralSet?.Cast<DictionaryEntry>() ?? [])
                {
                    if (entry.Value is string && resourceManager.GetString((string)entry.Key, cultureInfo) is { } value)
                    {
                        strings.TryAdd(nameParts[^1] + "_" + entry.Key, value);
                    }
                }
            }
        }

        return strings;
    }
}
