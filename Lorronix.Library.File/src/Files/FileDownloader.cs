/*
 * Copies a source URI into a file or a stream, reports progress as a percentage, and returns a
 * FluentResults result. The path overload creates the file and passes its stream to the stream
 * overload. The stream overload sends schemes starting with "http" to an HTTP download and
 * everything else to a local file copy. Both routes report 100 once copying ends. A failed HTTP
 * download result is returned unchanged, while local copy errors surface as exceptions.
 */
using Microsoft.Extensions.Logging;

using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;

using Lorronix.Library.Core.Progress;

namespace Lorronix.Library.File.Files;

[SuppressMessage("Maintainability", "CA1515:Consider making public types internal")]
internal sealed class FileDownloader(
    IFileSystem fileSystem,
    IHttpClientFactory httpClientFactory,
    ILogger<FileDownloader> logger,
    IProgressFactory progressFactory
) : IFileDownloader
{
    /// <summary>
    /// Chunk size in bytes for the local copy: 81920 is 80 times 1024.
    /// </summary>
    private const int BufferSize = 81920;
    private readonly IFileSystem _fileSystem = fileSystem;
    private readonly IHttpClientFactory _httpClientFactory = httpClientFactory;
    private readonly ILogger<FileDownloader> _logger = logger;
    private readonly IProgressFactory _progressFactory = progressFactory;

    public bool HasFreeSpace(string path, long requiredSize)
    {
        IFileInfo destinationFile = _fileSystem.FileInfo.New(path);
        // The path must have a parent directory, because Directory is dereferenced with the
        // null-forgiving operator. The check runs against that directory's root drive.
        IDriveInfo driveInfo = _fileSystem.DriveInfo.New(destinationFile.Directory!.Root.FullName);
        // Strict comparison, so free space exactly equal to requiredSize returns false.
        return driveInfo.AvailableFreeSpace > requiredSize;
    }

    public async Task<FluentResults.ResultBase> Start(Uri source, string destination, IProgress<float>? progress, CancellationToken cancellationToken)
    {
        // File.Create replaces any existing file. The stream is disposed after the inner Start
        // finishes, whether it returns or throws.
        Stream destinationStream = _fileSystem.File.Create(destination);
        await using (destinationStream)
        {
            return await Start(source, destinationStream, progress, cancellationToken);
        }
    }

    public async Task<FluentResults.ResultBase> Start(Uri source, Stream destination, IProgress<float>? progress, CancellationToken cancellationToken)
    {
        // The ordinal prefix check sends both http and https to RemoteStart. A file URI or any
        // other scheme goes to LocalStart.
        if (source.Scheme.StartsWith("http", StringComparison.Ordinal))
        {
            return await RemoteStart(source, destination, progress, cancellationToken);
        }

        return await LocalStart(source, destination, progress, cancellationToken);
    }

    private async Task<FluentResults.ResultBase> LocalStart(Uri source, Stream destination, IProgress<float>? progress, CancellationToken cancellationToken)
    {
        // OriginalString is used as the path, so the URI's text itself must name a readable file.
        Stream sourceStream = _fileSystem.File.OpenRead(source.OriginalString);
        await using (sourceStream)
        {
            IProgress<(long bytesReceived, long totalBytes)> downloadProgress = _progressFactory.Create<(long bytesReceived, long totalBytes)>(value =>
            {
                // Converts a byte count to a percentage, for example 512 of 2048 bytes gives 25.
                Single percentage = ((Single)value.bytesReceived) / value.totalBytes * 100f;
                progress?.Report(percentage);
            });

            await sourceStream.CopyToAsync(destination, BufferSize, downloadProgress, cancellationToken);
            // Guarantees a final 100 even if the last progress callback reported less.
            progress?.Report(100f);
        }

        return FluentResults.Result.Ok();
    }

    private async Task<FluentResults.ResultBase> RemoteStart(Uri source, Stream destination, IProgress<float>? progress, CancellationToken cancellationToken)
    {
        using HttpClient client = _httpClientFactory.CreateClient(Constants.FileDownloaderHttpClientName);

        // Forwards float values unchanged and tolerates a null caller progress.
        IProgress<float> downloadProgress = _progressFactory.Create<float>(value =>
        {
            progress?.Report(value);
        });

        // The delegate lets DownloadAsync build its own byte-count progress from a handler it
        // supplies.
        FluentResults.ResultBase downloadResult = await client.DownloadAsync(
            source,
            destination,
            (handler) => _progressFactory.Create<(long bytesReceived, long totalBytes)>(handler)!,
            downloadProgress,
            _logger,
            cancellationToken
        );

        // On failure the download's own errors go back to the caller, and the final 100 report is
        // skipped.
        if (downloadResult.IsFailed)
        {
            return downloadResult;
        }

        progress?.Report(100f);
        return FluentResults.Result.Ok();
    }
}
