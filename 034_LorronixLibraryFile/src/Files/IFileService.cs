namespace Lorronix.Library.File.Files;

public interface IFileService
{
    /// <summary>
    /// Rejects archives whose overall compression ratio reaches the configured maximum, returning a
    /// failed result.
    /// </summary>
    FluentResults.ResultBase ExtractToDirectory(Stream stream, Boolean leaveOpen, String destinationDirectoryPath, Boolean overwriteFiles);
    Task<FluentResults.ResultBase> ExtractFileFromZip(Stream sourceStream, Boolean leaveOpen, String fileName, Stream destinationStream, CancellationToken cancellationToken);
}
