using System.IO.Abstractions;
using System.Text;

namespace Lorronix.Library.Cache;

/// <summary>
/// Defines methods to manage a cache storage.
/// </summary>
public static class CacheServiceExtensions
{
	/// <summary>
	/// Returns true if the given cached item exists on the storage.
	/// </summary>
	/// <param name="cacheService">The cache service.</param>
	/// <param name="fileSystem">The file system.</param>
	/// <param name="item">The cached item.</param>
	/// <returns>True if given cached item exists on the storage.</returns>
	public static bool FileExists(this ICacheService cacheService, IFileSystem fileSystem, ICacheable item)
	{
		// Only checks for the cached file at the absolute path, so the result says nothing about
		// whether the content is still current.
		return fileSystem.File.Exists(cacheService.GetAbsolutePath(item));
	}

	/// <summary>
	/// Returns a <see cref="Stream"/> with the content of the item.
	/// </summary>
	/// <param name="cacheService">The cache service.</param>
	/// <param name="fileSystem">The file system.</param>
	/// <param name="item">The cached item.</param>
	/// <returns>Stream that contains the cached file content.</returns>
	public static Stream Read(this ICacheService cacheService, IFileSystem fileSystem, ICacheable item)
	{
		// The caller owns the returned stream and must dispose it; a missing file throws here
		// rather than returning null.
		return fileSystem.File.OpenRead(cacheService.GetAbsolutePath(item));
	}

	/// <summary>
	/// Returns the text content of the item.
	/// </summary>
	/// <param name="cacheService">The cache service.</param>
	/// <param name="fileSystem">The file system.</param>
	/// <param name="cacheable">The cached item.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <returns>The read text.</returns>
	public static async Task<string> ReadText(
		this ICacheService cacheService,
		IFileSystem fileSystem,
		ICacheable cacheable,
		CancellationToken cancellationToken)
	{
		// Disposing the reader also disposes the stream, so the two usings are released in reverse
		// order without harm.
		await using Stream stream = cacheService.Read(fileSystem, cacheable);
		using StreamReader reader = new(stream);
		return await reader.ReadToEndAsync(cancellationToken);
	}

	/// <summary>
	/// Writes the given text to the given item.
	/// </summary>
	/// <param name="cacheService">The cache service.</param>
	/// <param name="cacheable">The cached item.</param>
	/// <param name="value">The text value.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	public static async Task WriteText(
		this ICacheService cacheService,
		ICacheable cacheable,
		string value,
		CancellationToken cancellationToken)
	{
		// Text is written as UTF-8 without a byte order mark, which the StreamReader in ReadText
		// reads back unchanged.
		byte[] data = Encoding.UTF8.GetBytes(value);
		await using Stream stream = new MemoryStream(data);

		await cacheService.Write(stream, cacheable, cancellationToken);
	}

	/// <summary>
	/// Gets the date from the stored timestamp, which correspond to a unix timestamp.
	/// </summary>
	/// <param name="cacheService">Disk cache service instance.</param>
	/// <param name="item">The cacheable retrieved from a service call.</param>
	/// <returns>Datetime representing the timestamp included on the cacheable item.</returns>
	public static DateTime GetFromUnixDateTime(this ICacheService cacheService, ICacheable item)
	{
		// Timestamp is seconds since the Unix epoch in UTC, converted to local time; for example
		// 86400 gives 1 January 1970 plus one day, shown in the local zone.
		return DateTime.UnixEpoch.AddSeconds(item.Timestamp).ToLocalTime();
	}

	/// <summary>
	/// Creates a <see cref="FileSystemStream"/> writing on a given cached item.
	/// </summary>
	public static FileSystemStream CreateFileStreamToWrite(
		this ICacheService cacheService,
		IFileSystem fileSystem,
		ICacheable item)
	{
		string path = cacheService.GetAbsolutePath(item);

		// The directory must exist before File.Create, which otherwise throws for a missing
		// folder.
		cacheService.CheckDirectory(path);

		// File.Create truncates any existing file, so earlier cached content is lost as soon as
		// the stream opens.
		return fileSystem.File.Create(path);
	}
}
