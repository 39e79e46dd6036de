namespace Lorronix.Library.Localization;

using ResxResourcesByCulture = IDictionary<string, IList<ResxGroup>>;

/// <summary>
/// Defines an entity that process a directory of resx resources and provides the resxgroups from that directory.
/// </summary>
public interface IResxGroupsProvider
{
	/// <summary>
	/// Gets the resx resources from a given directory that match a provider specific pattern.
	/// </summary>
	/// <param name="directoryPath">Directory where the resource files are located.</param>
	/// <returns>Groups of resource files.</returns>
	ResxResourcesByCulture GetGroups(string directoryPath);
}
