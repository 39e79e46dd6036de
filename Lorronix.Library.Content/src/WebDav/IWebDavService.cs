using FluentResults;

namespace Lorronix.Library.Content.WebDav;

/// <summary>
/// Represents the base interface of a WebDAV service.
/// </summary>
public interface IWebDavService
{
    /// <summary>
    /// Creates a new folder at the specified remote path.
    /// </summary>
    /// <param name="path">The remote path.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A result.</returns>
    Task<ResultBase> CreateFolder(string path, CancellationToken cancellationToken);

    /// <summary>
    /// Downloads the specified remote file.
    /// </summary>
    /// <param name="filePath">The remote file path.</param>
    /// <param name="localFilePath">The local file or folder path.</param>
    /// <param name="progress">The progress of the operation.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>The result.</returns>
    Task<Result<string>> Download(string filePath, string localFilePath, IProgress<float> progress, CancellationToken cancellationToken);

    /// <summary>
    /// Uploads the specified file to the server.
    /// </summary>
    /// <param name="filePath">The remote file path.</param>
    /// <param name="stream">The file stream.</param>
    /// <param name="progress">The progress of the operation.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>The result.</returns>
    Task<ResultBase> Upload(string filePath, Stream stream, IProgress<float> progress, CancellationToken cancellationToken);

    /// <summary>
    /// Reads the ETag of the remote file.
    /// </summary>
    /// <param name="filePath">The remote file path.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A result with the remote ETag value.</returns>
    Task<Result<string>> ReadRemoteETag(string filePath, CancellationToken cancellationToken);

    /// <summary>
    /// Checks if the remote resource exists at the specified path.
    /// </summary>
    /// <param name="path">The remote path to check.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A result.</returns>
    Task<ResultBase> ResourceExists(string path, CancellationToken cancellationToken);

    /// <summary>
    /// Reads the size of the specified file.
    /// </summary>
    /// <param name="filePath">The remote file path.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A result containing the file size in bytes.</returns>
    Task<Result<long>> GetFileSize(string filePath, CancellationToken cancellationToken);

    /// <summary>
    /// Reads the files of the specified directory.
    /// </summary>
    /// <param name="path">The remote directory path.</param>
    /// <param name="propertyNames">The property names.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A result with all file metadata.</returns>
    Task<Result<IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>>>> ReadFiles(string path, IEnumerable<WebDavProperty> propertyNames, CancellationToken cancellationToken);

    /// <summary>
    /// Reads the metadata of the specified file.
    /// </summary>
    /// <param name="filePath">The remote file path.</param>
    /// <param name="propertyNames">The property names.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A results with the metadata properties.</returns>
    Task<Result<IReadOnlyDictionary<WebDavProperty, string>>> ReadMetadata(string filePath, IEnumerable<WebDavProperty> propertyNames, CancellationToken cancellationToken);

    /// <summary>
    /// Writes the metadata of the specified file.
    /// </summary>
    /// <param name="filePath">The remote file path.</param>
    /// <param name="properties">The properties.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A result.</returns>
    Task<ResultBase> WriteMetadata(string filePath, IReadOnlyDictionary<WebDavProperty, string> properties, CancellationToken cancellationToken);

    /// <summary>
    /// Deletes the specified resource from the server.
    /// </summary>
    /// <param name="path">The remote resource path.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A result.</returns>
    Task<ResultBase> Delete(string path, CancellationToken cancellationToken);

    /// <summary>
    /// Deletes the metadata of the resource stored on the server.
    /// </summary>
    /// <param name="filePath">The remote resource path.</param>
    /// <param name="properties">The properties to delete.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A result.</returns>
    Task<ResultBase> DeleteMetadata(string filePath, IEnumerable<WebDavProperty> properties, CancellationToken cancellationToken);
}
