/*
 * One cache entry as written to the JSON cache file: application text, tags, creator details,
 * locales and the stored thumbnail file name and ETag.
 */
namespace Lorronix.Applications.Cache;

public class CacheData
{
    public string Identifier { get; set; }
    public IDictionary<string, string> Name { get; set; }
    public IDictionary<string, string> Description { get; set; }
    public IEnumerable<string> Tags { get; set; }
    public string? ThumbnailFileName { get; set; }
    public string? ThumbnailETag { get; set; }
    public string? CreatedByIdentifier { get; set; }
    public string? CreatedByFirstName { get; set; }
    public string? CreatedByLastName { get; set; }
    public string? CreatedByOrganization { get; set; }
    public IEnumerable<string>? Locales { get; set; }
}
