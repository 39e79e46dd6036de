/*
 * Copies one file to another path through an IFileSystem. The destination is created or truncated,
 * and the destination stream is disposed before the source stream.
 */
using System.IO.Abstractions;

namespace Lorronix.Library.File.Files;

public static class FileUtils
{
    public static async Task CopyFile(
        IFileSystem fileSystem,
        String sourceFilePath,
        String destinationFilePath,
        CancellationToken cancellationToken)
    {
        Stream sourceStream = fileSystem.File.OpenRead(sourceFilePath);
        await using (sourceStream)
        {
            Stream destinationStream = fileSystem.File.Create(destinationFilePath);
            await using (destinationStream)
            {
                await sourceStream.CopyToAsync(destinationStream, cancellationToken);
            }
        }
    }
}
