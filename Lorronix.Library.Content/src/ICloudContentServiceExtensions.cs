using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Library.Content;

/// <summary>
/// Extensions for the <see cref="ICloudContentService"/> interface.
/// </summary>
public static class ICloudContentServiceExtensions
{
    /// <summary>
    /// Compares the eTag of the remote file with the eTag of the local file. When the remote eTag is empty or not equal
    /// to the local eTag, the method will return <see cref="true"/>. When the two eTags match, the method will return
    /// <see cref="false"/>.
    /// </summary>
    /// <param name="cloudContentService">The <see cref="ICloudContentService"/> that is used to return the eTags.</param>
    /// <param name="remoteFilePath">The path to the file on the remote server.</param>
    /// <param name="localFilePath">The path to the file on the local computer that mirrors the remote file.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> used to handle with cancellation requests.</param>
    /// <returns>True when the remote eTag is empty or is not equal to the local eTag, otherwise false.</returns>
    public static async Task<bool> FileHasUpdates(this ICloudContentService cloudContentService, string remoteFilePath, string localFilePath, CancellationToken cancellationToken)
    {
        // Both tags are read before comparing, so a remote tag that is null or empty means an
        // update regardless of the local tag.
        var remoteEtag = await cloudContentService.ReadRemoteETag(remoteFilePath, cancellationToken);
        var localEtag = await cloudContentService.ReadLocalETag(localFilePath, cancellationToken);

        // Ordinal comparison treats tags as opaque strings, so any difference in case or
        // characters counts as an update. A null local tag never equals a non-empty remote tag, so
        // a missing local tag also returns true.
        return string.IsNullOrEmpty(remoteEtag) || !remoteEtag.Equals(localEtag, StringComparison.Ordinal);
    }
}
