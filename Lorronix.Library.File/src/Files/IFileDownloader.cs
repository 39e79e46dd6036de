/*
 * Contract for copying a URI to a file path or stream with optional percentage progress, plus a
 * free-space check on the destination's drive.
 */
namespace Lorronix.Library.File.Files;

public interface IFileDownloader
{
    Boolean HasFreeSpace(
        String path,
        Int64 requiredSize);

    Task<FluentResults.ResultBase> Start(
        Uri source,
        String destination,
        IProgress<Single>? progress,
        CancellationToken cancellationToken);

    Task<FluentResults.ResultBase> Start(
        Uri source,
        Stream destination,
        IProgress<Single>? progress,
        CancellationToken cancellationToken);
}
