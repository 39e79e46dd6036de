namespace Lorronix.Library.Cache;

/// <summary>
/// Defines methods to manage a cache storage.
/// </summary>
public interface ICacheService
{
	/// <summary>
	/// Returns the absolute path for a given cached item.
	/// </summary>
	/// <param name="item">the cached item.</param>
	/// <returns>The absolute path file for given cached item.</returns>
	string GetAbsolutePath(ICacheable item);

	/// <summary>
	/// Writes a stream to the given cached item.
	/// </summary>
	/// <param name="stream">The stream to write.</param>
	/// <param name="cacheable">The cached item.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <returns>A task that represents the asyncronous operation.</returns>
	Task Write(Stream stream, ICacheable cacheable, CancellationToken cancellationToken);

	/// <summary>
	/// Returns true if the information from the service provides any updated information.
	/// </summary>
	/// <param name="item">The cacheable item to compare timestamps</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <returns>True if there is an update on the service.</returns>
	Task<bool> HasToUpdate(ICacheable item, CancellationToken cancellationToken);

	/// <summary>
	/// Returns the date related to a timestamp file from a cached item.
	/// </summary>
	/// <param name="cacheable">the cached item.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <returns>The date.</returns>
	Task<ulong> ReadTimestamp(ICacheable cacheable, CancellationToken cancellationToken);

	/// <summary>
	/// Writes a timestamp file from a cached item.
	/// </summary>
	/// <param name="cacheable">the cached item.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <returns>A task that represents the asyncronous operation.</returns>
	Task WriteTimestamp(ICacheable cacheable, CancellationToken cancellationToken);

	/// <summary>
	/// Checks if the file directory path exists, if not, it will create it.
	/// </summary>
	/// <param name="absolutePath">The absolute path of a file.</param>
	void CheckDirectory(string absolutePath);
}
