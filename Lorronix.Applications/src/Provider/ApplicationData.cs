/*
 * Describes one application with localized name and description maps, tags, locales, creator
 * details, and optional local and cloud environment data.
 */
namespace Lorronix.Applications.Provider;

public class ApplicationData
{
    public int? Id { get; set; }

    public required string Identifier { get; set; }

    public IDictionary<string, string> Name { get; set; } = null!;

    public IDictionary<string, string> Description { get; set; } = null!;

    public IEnumerable<string> Tags { get; set; } = [];

    public IEnumerable<string> Locales { get; set; } = [];

    public string? CreatedByIdentifier { get; set; }

    public string? CreatedByFirstName { get; set; }

    public string? CreatedByLastName { get; set; }

    public string? CreatedByOrganization { get; set; }

    public EnvironmentApplicationData? LocalData { get; set; }

    public EnvironmentApplicationData? CloudData { get; set; }

    /// <summary>
    /// Replaces any null collection with an empty one, so later readers need no null checks; the
    /// dictionaries made here compare keys ordinally, so lookups are case-sensitive.
    /// </summary>
    public void EnsureValidCollections()
    {
        Description ??= new Dictionary<string, string>(StringComparer.Ordinal);
        
        Name ??= new Dictionary<string, string>(StringComparer.Ordinal);

        Locales ??= [];
        
        Tags ??= [];
    }
}
