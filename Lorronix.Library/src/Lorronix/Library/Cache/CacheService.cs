using System.Globalization;
using System.IO.Abstractions;
using Microsoft.Extensions.Options;

namespace Lorronix.Library.Cache;

/// <summary>
/// Keeps cached items under <see cref="CacheOptions.Path" />; the Unix timestamp of an item sits beside it in a
/// "&lt;file&gt;.timestamp" file.
/// </summary>
internal sealed class CacheService(IFileSystem fileSystem, IOptions<CacheOptions> cacheOptionsAccessor) : ICacheService
{
    private const string TimestampExtension = ".timestamp";

    private readonly string _path = cacheOptionsAccessor.Value.Path;

    public string GetAbsolutePath(ICacheable item) => fileSystem.Path.GetFullPath(fileSystem.Path.Combine(_path, item.RelativePath));

    public async Task Write(Stream stream, ICacheable cacheable, CancellationToken cancellationToken)
    {
        await using var fileStream = this.CreateFileStreamToWrite(fileSystem, cacheable);
        await stream.CopyToAsync(fileStream, cancellationToken);
    }

    public async Task<bool> HasToUpdate(ICacheable item, CancellationToken cancellationToken)
        => !fileSystem.File.Exists(GetAbsolutePath(item)) || await ReadTimestamp(item, cancellationToken) != item.Timestamp;

    public async Task<ulong> ReadTimestamp(ICacheable cacheable, CancellationToken cancellationToken)
    {
        var timestampPath = GetAbsolutePath(cacheable) + TimestampExtension;
        return fileSystem.File.Exists(timestampPath)
            ? ulong.Parse(await fileSystem.File.ReadAllTextAsync(timestampPath, cancellationToken), CultureInfo.InvariantCulture)
            : 0;
    }

    public async Task WriteTimestamp(ICacheable cacheable, CancellationToken cancellationToken)
    {
        var timestampPath = GetAbsolutePath(cacheable) + TimestampExtension;
        CheckDirectory(timestampPath);
        await fileSystem.File.WriteAllTextAsync(timestampPath, cacheable.Timestamp.ToString(CultureInfo.InvariantCulture), cancellationToken);
    }

    public void CheckDirectory(string absolutePath)
    {
        var directoryPath = fileSystem.Path.GetDirectoryName(absolutePath);
        if (!string.IsNullOrEmpty(directoryPath) && !fileSystem.Directory.Exists(directoryPath))
        {
            fileSystem.Directory.CreateDirectory(directoryPath);
        }
    }
}
