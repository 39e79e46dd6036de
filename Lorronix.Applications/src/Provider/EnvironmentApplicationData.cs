using Lorronix.Metadata.Applications;

namespace Lorronix.Applications.Provider;

public class EnvironmentApplicationData
{
    public required string ApplicationVersion { get; set; }

    public required ApplicationMetadata.EngineType? Engine { get; set; }

    public required string EngineVersion { get; set; }
    
    public required string LorronixVersion { get; set; }

    public required string ETag { get; set; }
    
    public required long Size { get; set; }
    
    public required DateTime Created { get; set; }

    public required DateTime Modified { get; set; }
    
    public required string FileExtension { get; set; }

    public Uri? ThumbnailUrl { get; set; }

    public string? ThumbnailETag { get; set; }

    /// <summary>
    /// A thumbnail counts as present only when ThumbnailUrl is set; ThumbnailETag alone is not
    /// checked.
    /// </summary>
    public bool HasThumbnail()
    {
        return ThumbnailUrl != null;
    }
}
