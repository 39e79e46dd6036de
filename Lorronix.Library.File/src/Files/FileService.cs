/*
 * Extracts zip archives, either whole or one entry, and reports free space on the temp folder's
 * drive. Before extracting, it checks the archive's overall ratio of uncompressed to compressed
 * size against the configured maximum. Both extract methods open the stream as a read-only
 * ZipArchive and run IsSafeZipFile. When the check fails, they return a failed result that carries
 * the ratio. leaveOpen decides whether the caller's stream stays open after the archive is
 * disposed.
 */
using Microsoft.Extensions.Options;

using System.Globalization;
using System.IO.Compression;

namespace Lorronix.Library.File.Files;

internal sealed class FileService(IOptions<FileOptions> fileOptionsAccessor) : IFileService
{
    /// <summary>
    /// Composite format template in which {0} receives the measured ratio, formatted with invariant
    /// culture.
    /// </summary>
    private const String CouldNotExtractZipLogMessage = "Could not extract zip file, compression ratio {0} is not allowed, it could be a zip bomb file.";
    private readonly FileOptions _fileOptions = fileOptionsAccessor.Value;

    public FluentResults.ResultBase ExtractToDirectory(Stream stream, Boolean leaveOpen, String destinationDirectoryPath, Boolean overwriteFiles)
    {
        using ZipArchive zipArchive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen);

        return InternalExtractToDirectory(zipArchive, destinationDirectoryPath, overwriteFiles);
    }

    private FluentResults.Result InternalExtractToDirectory(ZipArchive zipArchive, String destinationDirectoryPath, Boolean overwriteFiles)
    {
        // Value throws if the configured maximum ratio is null.
        if (IsSafeZipFile(zipArchive, _fileOptions.MaximumCompressionRatio!.Value, out Double ratio))
        {
            // With overwriteFiles false, an existing target file makes extraction throw.
            zipArchive.ExtractToDirectory(destinationDirectoryPath, overwriteFiles);
            return FluentResults.Result.Ok();
        }

        return FluentResults.Result.Fail(
            string.Format(CultureInfo.InvariantCulture, CouldNotExtractZipLogMessage, ratio)
        );
    }

    public Boolean HasFreeSpaceToDownload(Int64 size) =>
        new DriveInfo(Path.GetPathRoot(Path.GetTempPath())!).AvailableFreeSpace > size;

    public async Task<FluentResults.ResultBase> ExtractFileFromZip(Stream sourceStream, Boolean leaveOpen, String fileName, Stream destinationStream, CancellationToken cancellationToken)
    {
        ZipArchive zipArchive = new ZipArchive(sourceStream, ZipArchiveMode.Read, leaveOpen);
        await using (zipArchive)
        {
            if (IsSafeZipFile(zipArchive, _fileOptions.MaximumCompressionRatio!.Value, out Double ratio))
            {
                // First throws when no entry matches. Matching uses the entry Name, which excludes
                // folders and ignores case, so the first entry with that name wins.
                ZipArchiveEntry zipArchiveEntry = zipArchive.Entries.First(e => e.Name.Equals(fileName, StringComparison.OrdinalIgnoreCase));
                Stream fileStream = await zipArchiveEntry.OpenAsync(cancellationToken);
                await using (fileStream)
                {
                    await fileStream.CopyToAsync(destinationStream, cancellationToken);
                    return FluentResults.Result.Ok();
                }
            }
            else
            {
                return FluentResults.Result.Fail(
                    string.Format(CultureInfo.InvariantCulture, CouldNotExtractZipLogMessage, ratio)
                );
            }
        }
    }

    internal static Boolean IsSafeZipFile(ZipArchive zipArchive, Double maximumCompressionRatio, out Double ratio)
    {
        ratio = GetZipCompressionRatio(zipArchive);
        return IsSafeCompression(ratio, maximumCompressionRatio);
    }

    private static Boolean IsSafeCompression(Double ratio, Double maximumCompressionRatio)
    {
        // A ratio equal to the maximum is refused. For example, with a maximum of 100, 1000 bytes
        // stored in 10 gives exactly 100 and fails.
        return ratio < maximumCompressionRatio;
    }

    private static Double GetZipCompressionRatio(ZipArchive zipArchive)
    {
        Double totalSize = 0;
        Double totalCompressedSize = 0;
        // The ratio is taken over the whole archive: entries of 900 bytes stored in 10 and 100
        // bytes stored in 90 total 1000 over 100, a ratio of 10.
        foreach (ZipArchiveEntry entry in zipArchive.Entries)
        {
            totalSize += entry.Length;
            totalCompressedSize += entry.CompressedLength;
        }

        // An empty archive gives 0/0, which is NaN. NaN is never less than the maximum, so empty
        // archives are refused.
        return totalSize / totalCompressedSize;
    }
}
