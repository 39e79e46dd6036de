using System.Globalization;
using System.IO.Abstractions;
using System.Xml.Linq;

namespace Lorronix.Library.Localization;

/// <summary>
/// Groups the .resx files of a directory (and its subdirectories) by base name: "General.resx" is the
/// <see cref="ResxValidator.FallbackCultureName" /> file of the group "General", "General.es-ES.resx" its es-ES file.
/// </summary>
public class ResxGroupsProvider(IFileSystem fileSystem) : IResxGroupsProvider
{
    public IDictionary<string, IList<ResxGroup>> GetGroups(string directoryPath)
    {
        Dictionary<string, IList<ResxGroup>> groups = new(StringComparer.Ordinal);
        foreach (string filePath in fileSystem.Directory.EnumerateFiles(directoryPath, "*.resx", SearchOption.AllDirectories))
        {
            string name = fileSystem.Path.GetFileNameWithoutExtension(filePath);
            string cultureName = fileSystem.Path.GetExtension(name).TrimStart('.');
            bool hasCulture = cultureName.Length > 0 && CultureInfoExtensions.DoesCultureExist(cultureName);
            string baseName = hasCulture ? fileSystem.Path.GetFileNameWithoutExtension(name) : name;

            if (!groups.TryGetValue(baseName, out IList<ResxGroup>? group))
            {
                groups[baseName] = group = [];
            }

            using Stream stream = fileSystem.File.OpenRead(filePath);
            group.Add(new ResxGroup
            {
                Language = hasCulture ? CultureInfo.GetCultureInfo(cultureName).Name : ResxValidator.FallbackCultureName,
                Strings = Parse(stream)
            });
        }

        return groups;
    }

    /// <summary>The string entries (those without a type) of a .resx document.</summary>
    internal static IDictionary<string, string> Parse(Stream resx)
        => XDocument.Load(resx).Root!.Elements("data")
            .Where(data => data.Attribute("type") is null && data.Attribute("name") is not null)
            .ToDictionary(data => data.Attribute("name")!.Value, data => data.Element("value")?.Value ?? string.Empty, StringComparer.Ordinal);
}
