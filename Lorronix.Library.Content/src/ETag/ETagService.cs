/*
 * Keeps each file's ETag in a separate text file beside it, accessed through an injected
 * IFileSystem. Read, Write and Delete all derive that path the same way, so they agree on one
 * location per file. Read and Delete turn errors into failed results, but Write lets exceptions
 * reach the caller.
 */
using FluentResults;
using System.IO.Abstractions;
using Lorronix.Library.Content.ETag;
using Microsoft.Extensions.Logging;

namespace Lorronix.Library.Content.ETag;

internal sealed class ETagService : IETagService
{
    /// <summary>
    /// The suffix is appended to the full path, e.g. "/data/a.pdf" becomes "/data/a.pdf.etag".
    /// </summary>
    private const string ETagExtension = ".etag";

    private readonly IFileSystem _fileSystem;
    private readonly ILogger<ETagService> _logger;

    public ETagService(IFileSystem fileSystem, ILogger<ETagService> logger)
    {
        _fileSystem = fileSystem;
        _logger = logger;
    }

    public async Task<Result<string>> Read(string filePath, CancellationToken cancellationToken)
    {
        var etagFilePath = ResolveETagFilePath(filePath);
        _logger.LogDebug("Reading local ETag: {FilePath}", etagFilePath);

        try
        {
            // A missing ETag file yields an empty string, the same value as an empty file.
            var etag = string.Empty;

            if (_fileSystem.File.Exists(etagFilePath))
            {
                etag = await _fileSystem.File.ReadAllTextAsync(etagFilePath, cancellationToken);
            }

            _logger.LogDebug("Local ETag read: [FilePath = {FilePath}] [ETag = {ETag}]", etagFilePath, etag);
            return Result.Ok(etag);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogError(ex, "Error reading local ETag: {FilePath}", etagFilePath);
            return Result.Fail(new Error($"Error reading local ETag: {etagFilePath}").CausedBy(ex));
        }
    }

    public async Task<ResultBase> Write(string filePath, string etag, CancellationToken cancellationToken)
    {
        var etagFilePath = ResolveETagFilePath(filePath);
        _logger.LogDebug("Writing ETag: [FilePath = {FilePath}] [ETag = {ETag}]", etagFilePath, etag);

        // This overwrites any existing ETag file, and no exception here is caught.
        await _fileSystem.File.WriteAllTextAsync(etagFilePath, etag, cancellationToken);

        _logger.LogDebug("Local ETag written: [FilePath = {FilePath}] [ETag = {ETag}]", etagFilePath, etag);
        return Result.Ok();
    }

    public ResultBase Delete(string filePath)
    {
        var etagFile = ResolveETagFilePath(filePath);

        try
        {
            _logger.LogDebug("Removing ETag: {FilePath}", etagFile);

            // Any exception from the delete is logged and returned as a failed result.
            _fileSystem.File.Delete(etagFile);

            _logger.LogDebug("ETag removed: {FilePath}", etagFile);
            return Result.Ok();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error trying to remove ETag: {FilePath}", etagFile);

            return Result.Fail(new Error($"Error trying to remove ETag: {etagFile}").CausedBy(ex));
        }
    }

    private static string ResolveETagFilePath(string filePath)
    {
        return filePath + ETagExtension;
    }
}
