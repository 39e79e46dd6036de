using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FluentResults;
using Lorronix.Library.Content.ETag;
using Lorronix.Library.Content.WebDav;

namespace Lorronix.Library.Content;

/// <summary>
/// Extension methods for <see cref="IWebDavService"/>.
/// </summary>
public static class WebDavServiceExtensions
{
    /// <summary>
    /// Create a subfolder <paramref name="path"/> in the cloud storage.
    /// </summary>
    /// <param name="webDavService">The <see cref="IWebDavService"/>.</param>
    /// <param name="path">The subfolder path.</param>
    /// <param name="cancellationToken">
    /// A token to cancel the asynchronous operation.
    /// </param>
    /// <returns>
    /// A <see cref="ResultBase"/>.
    /// </returns>
    public static async Task<ResultBase> CreateFolderTree(
        this IWebDavService webDavService,
        string path,
        CancellationToken cancellationToken)
    {
        // Each segment becomes one cumulative prefix, so "a/b/c" checks "a", then "a/b", then
        // "a/b/c", parents before children.
        string[] folders = path.Split('/');
        var stringBuilder = new StringBuilder();
        var results = new ResultBase[folders.Length];

        int i = 0;
        foreach (string folder in folders)
        {
            // The separator goes in only after the first segment; a leading slash in the path
            // yields an empty first prefix.
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Append('/');
            }

            stringBuilder.Append(folder);

            string folderPath = stringBuilder.ToString();
            ResultBase folderExistsResult = await webDavService.ResourceExists(
                folderPath,
                cancellationToken);

            // Only a successful existence check skips creation; a failed check, not just a
            // negative answer, also leads to a create attempt.
            if (folderExistsResult.IsSuccess)
            {
                results[i] = Result.Ok();
            }
            else
            {
                // Creation continues for deeper segments even if this one fails, and every failure
                // is kept for the merged result.
                results[i] = await webDavService.CreateFolder(
                    folderPath,
                    cancellationToken);
            }

            ++i;
        }

        // The merged result fails if any single level failed, carrying all collected errors.
        return Result.Merge(results);
    }

    /// <summary>
    /// Delete a subfolder <paramref name="path"/> in the cloud storage.
    /// </summary>
    /// <param name="webDavService">The <see cref="IWebDavService"/>.</param>
    /// <param name="path">The subfolder path.</param>
    /// <param name="cancellationToken">
    /// A token to cancel the asynchronous operation.
    /// </param>
    /// <returns>
    /// A <see cref="ResultBase"/>.
    /// </returns>
    public static async Task<ResultBase> DeleteFolderTree(
        this IWebDavService webDavService,
        string path,
        CancellationToken cancellationToken)
    {
        string[] folders = path.Split('/');
        // Deletion starts from the full path and walks upward, so the deepest folder is removed
        // before its parents.
        var stringBuilder = new StringBuilder(path);
        var results = new ResultBase[folders.Length];

        for (int i = 0; i < folders.Length; i++)
        {
            // The first pass deletes the full path; later passes trim the last segment, so "a/b/c"
            // deletes "a/b/c", then "a/b", then "a".
            if (i > 0)
            {
                string folderPath = stringBuilder.ToString();
                int lastSlashIndex = folderPath.LastIndexOf('/');
                stringBuilder.Remove(lastSlashIndex, folderPath.Length - lastSlashIndex);
            }

            // Each level is attempted regardless of earlier failures; a parent that still holds
            // other content may fail here.
            results[i] = await webDavService.Delete(
                stringBuilder.ToString(),
                cancellationToken);
        }

        return Result.Merge(results);
    }

    /// <summary>
    /// Checks whether the local file has updates.
    /// </summary>
    /// <param name="webDavService">The <see cref="IWebDavService"/>.</param>
    /// <param name="remoteFilePath">The path to the remote file.</param>
    /// <param name="localFilePath">The path to the local file.</param>
    /// <param name="etagService">
    /// An <see cref="IETagService"/> used to read the file ETag.
    /// </param>
    /// <param name="cancellationToken">
    /// A token to cancel the asynchronous operation.
    /// </param>
    /// <returns>
    /// A <see cref="Result{TValue}"/>. On success, the value is <see langword="true"/> when
    /// the ETag of the cloud file differs from the one stored on the local file.
    /// </returns>
    public static async Task<Result<bool>> FileHasUpdates(
        this IWebDavService webDavService,
        string remoteFilePath,
        string localFilePath,
        IETagService etagService,
        CancellationToken cancellationToken)
    {
        // A failed remote read stops here, so the local ETag is never read in that case.
        Result<string> etagResult = await webDavService.ReadRemoteETag(
            remoteFilePath,
            cancellationToken);
        if (etagResult.IsFailed)
        {
            return Result.Fail<bool>(etagResult.Errors);
        }

        return await etagService.FileHasUpdates(localFilePath, etagResult.Value, cancellationToken);
    }
}
