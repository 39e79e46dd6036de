using FluentResults;

namespace Lorronix.Library.Content.ETag;

/// <summary>
/// Represents the base interface of an ETag service.
/// </summary>
public interface IETagService
{
    /// <summary>
    /// Reads the ETag associated with the specified file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A result with the ETag value.</returns>
    Task<Result<string>> Read(string filePath, CancellationToken cancellationToken);

    /// <summary>
    /// Writes the ETag associated with the specified file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="etag">The ETag value to write.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>A result.</returns>
    Task<ResultBase> Write(string filePath, string etag, CancellationToken cancellationToken);

    /// <summary>
    /// Deletes the ETag associated with the specified file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <returns>A result.</returns>
    ResultBase Delete(string filePath);
}
