/*
 * Caches thumbnail bytes together with an etag and a name for each identifier; a lookup may return
 * null.
 */
namespace Lorronix.Applications.Cache;

public interface IThumbnailCacheService
{
    Task AddOrUpdateThumbnail(string identifier, string etag, string name, byte[] bytes, CancellationToken cancellationToken);

    Task RemoveThumbnail(string identifier, CancellationToken cancellationToken);

    ThumbnailCacheData? GetThumbnailData(string identifier);
}
