/*
 * Thumbnail ETag and location handed out by the cache service.
 */
namespace Lorronix.Applications.Cache;

public class ThumbnailCacheData
{
    public string? ThumbnailETag { get; set; }
    public Uri? ThumbnailUri { get; set; }
}
