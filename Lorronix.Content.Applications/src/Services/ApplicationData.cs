/*
 * Holds the descriptive data of one application as a plain settable model: identity, name and
 * description maps, thumbnail, tags, locales, version and engine details, file size and extension,
 * timestamps and the creator's details. It has no behaviour of its own. Nullable members such as
 * Id, ETag, Size, Engine and CreatedByOrganization mark values that may be absent.
 */
using Lorronix.Metadata.Applications;

namespace Lorronix.Content.Applications.Services;

public class ApplicationData : object
{
    /// <summary>
    /// Id is nullable, so this model can be filled without a numeric id; Identifier is a separate
    /// string member.
    /// </summary>
    public int? Id
    {
        get;
        set;
    }

    public string Identifier
    {
        get;
        set;
    }
    /// <summary>
    /// Name and Description each map a string key to text, so there is at most one text per key.
    /// </summary>
    public IDictionary<string, string> Name
    {
        get;
        set;
    }
    public IDictionary<string, string> Description
    {
        get;
        set;
    }
    public Uri ThumbnailUrl
    {
        get;
        set;
    }
    public string ThumbnailETag
    {
        get;
        set;
    }
    public IEnumerable<string> Tags
    {
        get;
        set;
    }
    public IEnumerable<string> Locales
    {
        get;
        set;
    }
    public string ApplicationVersion
    {
        get;
        set;
    }
    public ApplicationMetadata.EngineType? Engine
    {
        get;
        set;
    }
    public string EngineVersion
    {
        get;
        set;
    }
    public string LorronixVersion
    {
        get;
        set;
    }
    public string? ETag
    {
        get;
        set;
    }
    public long? Size
    {
        get;
        set;
    }
    public DateTime Created
    {
        get;
        set;
    }
    public DateTime Modified
    {
        get;
        set;
    }
    public string FileExtension
    {
        get;
        set;
    }
    public string CreatedByIdentifier
    {
        get;
        set;
    }
    public string CreatedByFirstName
    {
        get;
        set;
    }
    public string CreatedByLastName
    {
        get;
        set;
    }
    public string? CreatedByOrganization
    {
        get;
        set;
    }

    public ApplicationData()
            : base()
    {
    }
}
