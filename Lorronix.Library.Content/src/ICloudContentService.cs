/*
 * Declares the contract for a remote content store reached through a base address. It covers
 * username and password authorization, downloads with progress, and ETag tracking on both the
 * remote and local side. It also reads and writes WebDAV properties for single files or a path.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Library.Content.WebDav;

namespace Lorronix.Library.Content
{
	public interface ICloudContentService
	{
		Uri BaseAddress { get; }

		Task<bool> IsAuthorized(
			CancellationToken cancellationToken);

		Task<CloudContentAuthorizationResult> Authorize(
			string username,
			string password,
			CancellationToken cancellationToken);

		Task ClearCredentials(
			CancellationToken cancellationToken);

		/// <summary>
		/// Yields whether the file was downloaded together with an ETag; progress is nullable, so
		/// callers may pass none.
		/// </summary>
		Task<(bool Downloaded, string ETag)> Download(
			string filePath,
			string localFilePath,
			IProgress<float>? progress,
			CancellationToken cancellationToken);

		Task<string?> ReadRemoteETag(
			string filePath,
			CancellationToken cancellationToken);

		Task<string?> ReadLocalETag(
			string filePath,
			CancellationToken cancellationToken);

		Task WriteLocalETag(
			string filePath,
			string etag,
			CancellationToken cancellationToken);

		/// <summary>
		/// The only synchronous member besides BaseAddress, reporting its outcome as a bool.
		/// </summary>
		bool RemoveLocalEtag(
			string filePath);

		Task<long> GetFileSize(
			string filePath,
			CancellationToken cancellationToken);

		/// <summary>
		/// Nests one level deeper than ReadMetadata: each string key maps to its own property-value
		/// dictionary.
		/// </summary>
		Task<IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>>> ReadFiles(
			string path,
			IEnumerable<WebDavProperty> propertyNames,
			CancellationToken cancellationToken);

		Task<string?> GetActualFilePath(
			string filePath,
			CancellationToken cancellationToken);

		Task<IReadOnlyDictionary<WebDavProperty, string>> ReadMetadata(
			string filePath,
			IEnumerable<WebDavProperty> propertyNames,
			CancellationToken cancellationToken);

		Task<bool> WriteMetadata(
			string filePath,
			IReadOnlyDictionary<WebDavProperty, string> properties,
			CancellationToken cancellationToken);

		Task DeleteMetadata(
			string filePath,
			IEnumerable<WebDavProperty> properties,
			CancellationToken cancellationToken);
	}
}
