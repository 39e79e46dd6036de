/*
 * Holds the cached, locale-keyed display fields of one application. LocalApplicationProvider
 * copies them over the metadata-derived values whenever a cache entry exists for the same
 * identifier.
 */
namespace Lorronix.Applications.Cache;

public class ApplicationCacheData
{
    public string Identifier { get; set; }
    public IDictionary<string, string>? Name { get; set; }
    public IDictionary<string, string>? Description { get; set; }
    public IEnumerable<string>? Tags { get; set; }
    public string? CreatedByIdentifier { get; set; }
    public string? CreatedByFirstName { get; set; }
    public string? CreatedByLastName { get; set; }
    public string? CreatedByOrganization { get; set; }
    public IEnumerable<string>? Locales { get; set; }
}
