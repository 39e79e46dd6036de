using System.Threading;
using System.Threading.Tasks;
using FluentResults;
using Lorronix.Library.Content.ETag;

namespace Lorronix.Library.Content;

/// <summary>
/// Extension methods for <see cref="IETagService"/>.
/// </summary>
public static class ETagServiceExtensions
{
    /// <summary>
    /// Compares the <paramref name="etag"/> value with the one stored in extended file
    /// attributes.
    /// </summary>
    /// <param name="etagService">The <see cref="IETagService"/>.</param>
    /// <param name="localFilePath">The path to the local file.</param>
    /// <param name="etag">The ETag to compare with.</param>
    /// <param name="cancellationToken">
    /// A token to cancel the asynchronous operation.
    /// </param>
    /// <returns>
    /// A <see cref="Result{TValue}"/>. On success, the value is <see langword="true"/> when
    /// the <paramref name="etag"/> differs from the one stored in extended file attributes.
    /// </returns>
    public static async Task<Result<bool>> FileHasUpdates(
        this IETagService etagService,
        string localFilePath,
        string etag,
        CancellationToken cancellationToken)
    {
        // A failed read of the stored ETag is passed through as a failure, not treated as "has
        // updates", so callers must decide what a missing local ETag means.
        Result<string> etagResult = await etagService.Read(localFilePath, cancellationToken);
        if (!etagResult.IsSuccess)
        {
            return Result.Fail<bool>(etagResult.Errors);
        }

        // Plain ordinal comparison: any difference, including quoting or case, counts as an
        // update; equal strings mean the local copy is current.
        return Result.Ok(etag != etagResult.Value);
    }
}
