/*
 * Defines the contract shared by the local and cloud sources, along with the flat record that both
 * of them fill. Each source rebuilds its list with Update, can refresh a single entry by
 * identifier, and looks entries up by identifier.
 */
using System.ComponentModel.DataAnnotations;
using Lorronix.Metadata.Applications;

namespace Lorronix.Applications.Provider.Modes;

public interface IModeApplicationProvider
{
    IEnumerable<ApplicationData> Applications { get; }

    Task Update(CancellationToken cancellationToken);

    Task<ApplicationData?> Update(string identifier, CancellationToken cancellationToken);

    ApplicationData? Get(string identifier);
}

/// <summary>
/// One application as seen by a single source. Local entries fill the file-derived fields, and
/// cloud entries fill service fields such as the thumbnail URL.
/// </summary>
public class ApplicationData
{
    public int? Id { get; set; } // nullable due to local id
    /// <summary>
    /// Init-only, so an entry's identifier cannot change after creation, and every lookup matches
    /// on it ordinally.
    /// </summary>
    public required string Identifier { get; init; }
    public IDictionary<string, string>? Name { get; set; }
    public IDictionary<string, string>? Description { get; set; }
    public Uri? ThumbnailUrl { get; set; }
    public string? ThumbnailETag { get; set; }
    public IEnumerable<string>? Tags { get; set; }
    public IEnumerable<string>? Locales { get; set; }

    public string? ApplicationVersion { get; set; }
    public ApplicationMetadata.EngineType? Engine { get; set; }
    public string? EngineVersion { get; set; }
    public string? LorronixVersion { get; set; }

    public string? ETag { get; set; }
    /// <summary>
    /// Zero when the source has no size for the entry.
    /// </summary>
    public long Size { get; set; }
    public DateTime Created { get; set; }
    public DateTime Modified { get; set; }
    public string? FileExtension { get; set; }

    public string? CreatedByIdentifier { get; set; }
    public string? CreatedByFirstName { get; set; }
    public string? CreatedByLastName { get; set; }
    public string? CreatedByOrganization { get; set; }
}
