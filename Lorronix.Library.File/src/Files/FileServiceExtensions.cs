/*
 * Opens a file and extracts it through IFileService, turning exceptions into failed results.
 */
using System.IO.Abstractions;
using FluentResults;

namespace Lorronix.Library.File.Files;

public static class FileServiceExtensions
{
    public static ResultBase ExtractToDirectory(this IFileService fileService, IFileSystem fileSystem, string sourceFilePath, string destinationDirectoryPath, bool overwrite = false)
    {
        try
        {
            // The using disposes the stream after extraction returns.
            using var stream = fileSystem.File.OpenRead(sourceFilePath);
            return fileService.ExtractToDirectory(stream, false, destinationDirectoryPath, overwrite);
        }
        catch (Exception e)
        {
            // Exceptions from opening or extracting become a failed result instead of propagating.
            return Result.Fail(new Error($"Could not extract {sourceFilePath}").CausedBy(e));
        }
    }

    /// <summary>
    /// Uses a new FileSystem instead of an injected one and reduces the result to a bool, without
    /// the error details.
    /// </summary>
    public static bool ExtractToDirectory(this IFileService fileService, string sourceFilePath, string destinationDirectoryPath, bool overwrite = false) =>
        fileService.ExtractToDirectory(new FileSystem(), sourceFilePath, destinationDirectoryPath, overwrite).IsSuccess;
}
