/*
 * Keeps a per-identifier cache of application data and thumbnails in memory, mirrored to a JSON
 * file and thumbnail files under the configured applications directory. Initialize loads the JSON
 * file into the list, and every mutating call then rewrites the whole file from that list.
 * Initialize must run first: a save made before it truncates the file with only the entries added
 * since, losing any stored ones. Lookups match identifiers ordinally and take the first matching
 * entry.
 */
using FluentResults;
using Microsoft.Extensions.Options;
using System.IO.Abstractions;
using Lorronix.Applications.Content.Cache;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.Serialization;

namespace Lorronix.Applications.Cache;

public class ApplicationCacheService(
    ApplicationCacheDataMapper mapper,
    IFileSystem fileSystem,
    IOptions<ApplicationsFileOptions> fileOptionsAccessor,
    ISerializationService serializationService) : ICacheService, IApplicationCacheService, IThumbnailCacheService
{
    /// <summary>
    /// Stored in the applications root, next to the thumbnail files; GetAbsolutePath resolves it
    /// there.
    /// </summary>
    internal const string CacheFileName = "applications_cache.json";

    /// <summary>
    /// Single in-memory copy of the cache; Save serializes this whole list, so it is the source of
    /// truth between loads.
    /// </summary>
    private readonly List<CacheData> _cache = [];
    private readonly string _applicationsRootPath = fileOptionsAccessor.Value.ApplicationsPath;

    private readonly ISerializer _serializer = serializationService.GetJsonSerializer();

    public async Task Initialize(CancellationToken cancellationToken)
    {
        var cacheFilePath = GetAbsolutePath(CacheFileName);

        // Ensures the root exists so the later cache file and thumbnail writes have a directory to
        // go into.
        fileSystem.Directory.CreateDirectory(_applicationsRootPath);

        if (fileSystem.File.Exists(cacheFilePath))
        {
            await using var stream = fileSystem.FileStream.New(cacheFilePath, FileMode.Open);
            var content = await _serializer.DeserializeAsync<IEnumerable<CacheData>>(stream, cancellationToken);

            // A deserialized null leaves the cache empty instead of failing.
            if (content != null)
                _cache.AddRange(content);
        }
    }

    public async Task AddOrUpdateData(ApplicationCacheData applicationData, CancellationToken cancellationToken)
    {
        var cacheData = GetCacheData(applicationData.Identifier);
        if (cacheData != null)
        {
            // The existing entry is updated in place, so fields such as the thumbnail name and
            // ETag set by AddOrUpdateThumbnail sit on the same object as the mapped data.
            mapper.ApplyUpdate(applicationData, cacheData);
        }
        else
        {
            cacheData = mapper.ApplicationCacheDataToCacheData(applicationData);
            _cache.Add(cacheData);
        }

        await Save(cancellationToken);
    }

    public ApplicationCacheData? GetData(string identifier)
    {
        var cacheData = GetCacheData(identifier);
        if (cacheData == null)
            return null;

        return mapper.CacheDataToApplicationCacheData(cacheData);
    }

    public async Task RemoveData(string identifier, CancellationToken cancellationToken)
    {
        var cacheData = GetCacheData(identifier);
        if (cacheData == null)
            return;

        _cache.Remove(cacheData);

        // Only reached when an entry was removed; a missing identifier leaves the file untouched.
        await Save(cancellationToken);
    }

    public async Task AddOrUpdateThumbnail(string identifier, string? etag, string name, byte[] bytes, CancellationToken cancellationToken)
    {
        var cacheData = GetCacheData(identifier);
        if (cacheData == null)
        {
            // A thumbnail may arrive before any application data, so a placeholder entry with
            // empty name, description and tag collections is created.
            cacheData = new CacheData
            {
                Identifier = identifier,
                Name = new Dictionary<string, string>(StringComparer.Ordinal),
                Description = new Dictionary<string, string>(StringComparer.Ordinal),
                Tags = []
            };

            _cache.Add(cacheData);
        }

        var extension = fileSystem.Path.GetExtension(name);
        cacheData.ThumbnailETag = etag;
        // The file is named after the identifier with the extension of the supplied name, e.g.
        // identifier "app1" with name "cover.png" gives "app1.png".
        cacheData.ThumbnailFileName = identifier + extension;

        var filePath = GetAbsolutePath(cacheData.ThumbnailFileName);

        await fileSystem.File.WriteAllBytesAsync(filePath, bytes, cancellationToken);
        await Save(cancellationToken);
    }

    public async Task RemoveThumbnail(string identifier, CancellationToken cancellationToken)
    {
        var cacheData = GetCacheData(identifier);
        if (cacheData == null || cacheData.ThumbnailFileName == null)
            return;

        var thumbnailPath = GetAbsolutePath(cacheData.ThumbnailFileName);

        // The file is deleted before the fields are cleared and saved, so the cache keeps pointing
        // at it if the delete throws.
        fileSystem.File.Delete(thumbnailPath);

        cacheData.ThumbnailFileName = null;
        cacheData.ThumbnailETag = null;

        await Save(cancellationToken);
    }

    public ThumbnailCacheData? GetThumbnailData(string identifier)
    {
        var cacheData = GetCacheData(identifier);
        if (cacheData == null)
            return null;

        return mapper.CacheDataToThumbnailCacheData(cacheData, this);
    }

    private async Task Save(CancellationToken cancellationToken)
    {
        var cacheFilePath = GetAbsolutePath(CacheFileName);

        // FileMode.Create truncates any existing file, so the JSON always holds exactly the
        // current list.
        await using var stream = fileSystem.FileStream.New(cacheFilePath, FileMode.Create);
        await _serializer.SerializeAsync(stream, _cache, cancellationToken);
    }

    public string GetAbsolutePath(string path)
    {
        return fileSystem.Path.GetFullPath(fileSystem.Path.Combine(_applicationsRootPath, path));
    }

    private CacheData? GetCacheData(string identifier)
    {
        return _cache.FirstOrDefault(a => a.Identifier.Equals(identifier, StringComparison.Ordinal));
    }
}
