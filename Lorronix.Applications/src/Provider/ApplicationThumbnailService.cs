/*
 * Keeps each application's entry in the loadable-image registry in line with its thumbnail cache
 * and its cloud data. ResolveThumbnails first copies the cached ETag and URI into the local data,
 * then registers whichever side exists, or compares both sides. When both sides exist, a download
 * from the cloud happens when the local data has no thumbnail or a different ETag. The bytes
 * loaded through the registry are written to the cache, and the cache's values are copied back
 * into the local data. A missing thumbnail removes both the cache entry and the registry entry.
 */
using System.IO.Abstractions;
using Lorronix.Applications.Cache;
using Lorronix.Applications.Images;

namespace Lorronix.Applications.Provider;

public sealed class ApplicationThumbnailService : IApplicationThumbnailService
{
    private readonly IFileSystem _fileSystem;
    private readonly IThumbnailCacheService _thumbnailCacheService;
    private readonly ILoadableImageRegistry _loadableImageRegistry;

    public ApplicationThumbnailService(IFileSystem fileSystem,
        ILoadableImageRegistry loadableImageRegistry,
        IThumbnailCacheService thumbnailCacheService)
    {
        _fileSystem = fileSystem;
        _thumbnailCacheService = thumbnailCacheService;
        _loadableImageRegistry = loadableImageRegistry;
    }
    
    /// <summary>
    /// Works only from the cloud data: with no cloud thumbnail, the cache and registry entries are
    /// removed; otherwise, the registry is pointed at the cloud URL.
    /// </summary>
    public async Task RemoveThumbnailCache(ApplicationData application, CancellationToken cancellationToken)
    {
        await SetImageRegistry(application.Identifier, application.CloudData!, cancellationToken);
    }

    public async Task ResolveThumbnail(ApplicationData application, CancellationToken cancellationToken)
    {
        await ResolveThumbnails([application], cancellationToken);
    }

    public async Task ResolveThumbnails(IEnumerable<ApplicationData> applications, CancellationToken cancellationToken)
    {
        foreach (var application in applications)
        {
            // Cached values must be merged into LocalData first, because the comparison below
            // reads LocalData's thumbnail fields.
            ResolveThumbnailData(application);

            await ResolveImageRegistry(application, cancellationToken);
        }
    }

    /// <summary>
    /// Only applications with local data take cached values; when the cache has no entry, LocalData
    /// keeps its own fields.
    /// </summary>
    private void ResolveThumbnailData(ApplicationData application)
    {
        if (application.LocalData is not null)
        {
            var thumbnailCacheData = _thumbnailCacheService.GetThumbnailData(application.Identifier);

            if (thumbnailCacheData is not null)
            {
                application.LocalData.ThumbnailETag = thumbnailCacheData.ThumbnailETag;
                application.LocalData.ThumbnailUrl = thumbnailCacheData.ThumbnailUri;
            }
        }
    }

    private async Task ResolveImageRegistry(ApplicationData application, CancellationToken cancellationToken)
    {
        if (application.LocalData == null && application.CloudData != null)
        {
            await SetImageRegistry(application.Identifier, application.CloudData, cancellationToken);
        }
        else if (application.LocalData != null && application.CloudData == null)
        {
            await SetImageRegistry(application.Identifier, application.LocalData, cancellationToken);
        }
        else
        {
            await SetImageRegistry(application, cancellationToken);
        }
    }
    
    private async Task SetImageRegistry(ApplicationData applicationData, CancellationToken cancellationToken)
    {
        var localApplicationData = applicationData.LocalData!;
        var cloudApplicationData = applicationData.CloudData!;
        
        // The cloud has a thumbnail and the local side has none: it is downloaded into the cache,
        // then the registry is pointed at the cached copy now held in LocalData.
        if (cloudApplicationData.HasThumbnail() && !localApplicationData.HasThumbnail())
        {
            await DownloadAndSaveToCache(applicationData, cancellationToken);
            await SetImageRegistry(applicationData.Identifier, applicationData.LocalData, cancellationToken);
        }
        else if (cloudApplicationData.HasThumbnail() && localApplicationData.HasThumbnail())
        {
            // A matching ETag means the cached file is current; the ordinal comparison treats
            // ETags that differ only in case as different.
            if (!string.Equals(cloudApplicationData.ThumbnailETag,
                    localApplicationData.ThumbnailETag, StringComparison.Ordinal))
            {
                await DownloadAndSaveToCache(applicationData, cancellationToken);
            }
            
            await SetImageRegistry(applicationData.Identifier, applicationData.LocalData, cancellationToken);
        }
        else if (localApplicationData.HasThumbnail() && !cloudApplicationData.HasThumbnail())
        {
            // A local thumbnail with none in the cloud is dropped; when neither side has one,
            // nothing is done.
            await RemoveThumbnail(applicationData.Identifier, cancellationToken);

            applicationData.LocalData.ThumbnailETag = null;
            applicationData.LocalData.ThumbnailUrl = null;
        }
    }

    private async Task SetImageRegistry(string identifier, 
        EnvironmentApplicationData? environmentApplicationData, CancellationToken cancellationToken)
    {
        // Null data or a null ThumbnailUrl counts as no thumbnail, so the identifier's cache file
        // and registry entry are removed.
        if (environmentApplicationData?.HasThumbnail() != true)
        {
            await RemoveThumbnail(identifier, cancellationToken);
            return;
        }

        var eTag = environmentApplicationData.ThumbnailETag;
        var thumbnailUri = environmentApplicationData.ThumbnailUrl!;

        var image = _loadableImageRegistry.Get(identifier);
        
        if (image is null)
        {
            _loadableImageRegistry.Add(identifier, thumbnailUri, eTag);
        }
        else
        {
            image.Update(thumbnailUri, eTag);
        }
        
        // The image is read again because the result of Add is not used; the null-forgiving
        // operator relies on Add or Update having left an entry.
        image = _loadableImageRegistry.Get(identifier)!;

        // Only an image that is not loaded is loaded here; other states are left as they are.
        if (image.State == LoadableImageState.NotLoaded)
        {
            await image.Load(cancellationToken); 
        }
    }
    
    private async Task RemoveThumbnail(string identifier, CancellationToken cancellationToken)
    {
        await _thumbnailCacheService.RemoveThumbnail(identifier, cancellationToken);
        
        _loadableImageRegistry.Remove(identifier);
    }

    private async Task DownloadAndSaveToCache(ApplicationData applicationData, CancellationToken cancellationToken)
    {
        // The registry loads the image from the cloud URL when its state is NotLoaded; its Bytes
        // are what the cache stores below.
        await SetImageRegistry(applicationData.Identifier, 
            applicationData.CloudData!, cancellationToken);
        
        var image = _loadableImageRegistry.Get(applicationData.Identifier)!;
        
        // The cache file name is the last segment of the cloud URL's path; for example,
        // /images/thumb.png gives thumb.png.
        var fileName = _fileSystem.Path.GetFileName(applicationData.CloudData!.ThumbnailUrl!.AbsolutePath);
        
        await _thumbnailCacheService.AddOrUpdateThumbnail(applicationData.Identifier,
            applicationData.CloudData.ThumbnailETag!, fileName, image.Bytes, cancellationToken);

        // LocalData takes the ETag and URI that the cache reports, not the cloud's values, so
        // later comparisons use the cache's own record.
        var thumbnailCacheData = _thumbnailCacheService.GetThumbnailData(applicationData.Identifier)!;
                        
        applicationData.LocalData!.ThumbnailETag = thumbnailCacheData.ThumbnailETag;
        applicationData.LocalData!.ThumbnailUrl = thumbnailCacheData.ThumbnailUri;
    }
}
