namespace Lorronix.Library.File.Files;

public interface IFileService
{
    /// <summary>
    /// Rejects archives whose overall compression ratio reaches the configured maximum, returning a
    /// failed result.
    /// </summary>
    FluentResults.ResultBase ExtractToDirectory(Stream stream, Boolean leaveOpen, String destinationDirectoryPath, Boolean overwriteFiles);
    /// <summary>
    /// True when the drive of the temporary folder, where downloads land, has more than size bytes free.
    /// </summary>
    Boolean HasFreeSpaceToDownload(Int64 size);
    Task<FluentResults.ResultBase> ExtractFileFromZip(Stream sourceStream, Boolean leaveOpen, String fileName, Stream destinationStream, CancellationToken cancellationToken);
}
