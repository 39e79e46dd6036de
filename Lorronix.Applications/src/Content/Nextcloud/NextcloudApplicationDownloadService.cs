/*
 * Downloads one packaged application from the WebDAV store and registers it as a local application
 * file. The public Download lists all remote files and keeps the archives. It picks the first
 * archive whose identifier and Lorronix version match exactly. The internal overload then
 * downloads that archive to a uniquely named temp file and passes the file to the applications
 * file service. It records the download's ETag against the path the file service returns. Failed
 * results from listing, download or file creation are returned to the caller.
 */
using FluentResults;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System.IO.Abstractions;
using Lorronix.Library.Content.ETag;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.Content.WebDav;

namespace Lorronix.Applications.Content.Nextcloud;

internal sealed class NextcloudApplicationDownloadService : INextcloudApplicationDownloadService
{
    private readonly IApplicationsFileService _applicationsFileService;
    private readonly IETagService _etagService;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<NextcloudApplicationDownloadService> _logger;
    private readonly INextcloudApplicationsProvider _nextcloudApplicationsProvider;
    private readonly IStringLocalizer _stringLocalizer;
    private readonly IWebDavService _webDavService;

    public NextcloudApplicationDownloadService(IApplicationsFileService applicationsFileService, IETagService etagService,
        IFileSystem fileSystem, ILogger<NextcloudApplicationDownloadService> logger, INextcloudApplicationsProvider nextcloudApplicationsProvider,
        IStringLocalizer stringLocalizer, IWebDavService webDavService)
    {
        _applicationsFileService = applicationsFileService;
        _etagService = etagService;
        _fileSystem = fileSystem;
        _logger = logger;
        _nextcloudApplicationsProvider = nextcloudApplicationsProvider;
        _stringLocalizer = stringLocalizer;
        _webDavService = webDavService;
    }

    public async Task<ResultBase> Download(string identifier, string version,
        IProgress<float> progress, CancellationToken cancellationToken)
    {
        // Lists the whole remote tree on each call, so every download costs one full listing.
        var allFilesResult = await _nextcloudApplicationsProvider.GetAllFiles(cancellationToken);
        if (allFilesResult.IsFailed)
        {
            return Result.Fail(allFilesResult.Errors);
        }

        // Search for the file to download
        var filePath = _nextcloudApplicationsProvider.GetApplicationFiles(allFilesResult.Value).FirstOrDefault(kvp => _nextcloudApplicationsProvider.GetIdentifier(kvp.Value)?.Equals(identifier, StringComparison.Ordinal) == true &&
            _nextcloudApplicationsProvider.GetLorronixVersion(kvp.Value)?.Equals(version, StringComparison.Ordinal) == true).Key;

        // When nothing matches, FirstOrDefault yields a default pair whose Key is null, so an
        // empty path means no archive has this identifier and version. Entries that lack either
        // metadata value never match.
        if (string.IsNullOrEmpty(filePath))
        {
            _logger.LogError("Could not resolve path for application {Identifier} version {Version}.", identifier, version);

            return Result.Fail(_stringLocalizer.GetString("Content_ApplicationPathNotFoundError"));
        }

        return await Download(filePath, progress, cancellationToken);
    }

    /// <summary>
    /// Also callable directly with a remote path. An empty path fails with the same localized error
    /// as an unmatched lookup.
    /// </summary>
    internal async Task<ResultBase> Download(string remoteFilePath, IProgress<float> progress, CancellationToken cancellationToken)
    {
        if (string.IsNullOrEmpty(remoteFilePath))
        {
            _logger.LogError("Remote file path is empty.");

            return Result.Fail(_stringLocalizer.GetString("Content_ApplicationPathNotFoundError"));
        }

        // Download the remote file to a temporary location
        var tempFilePath = _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), $"{Guid.NewGuid()}{_fileSystem.Path.GetExtension(remoteFilePath)}");
        // The temp name keeps the remote extension, for example "apps/demo.zip" becomes a GUID
        // name ending in ".zip" under the temp folder. On success the result's value is the ETag
        // stored below.
        var downloadResult = await _webDavService.Download(remoteFilePath, tempFilePath, progress, cancellationToken);
        if (downloadResult.IsFailed)
        {
            return downloadResult;
        }

        // Create a new file
        var fileResult = await _applicationsFileService.CreateFile(tempFilePath, cancellationToken);
        if (fileResult.IsFailed)
        {
            return fileResult;
        }

        // The path created by the file service, not the temp path. The ETag is keyed on this path.
        var newFilePath = fileResult.Value;

        // Write new etag value for the file
        await _etagService.Write(newFilePath, downloadResult.Value, cancellationToken);

        // Remove temporary file
        _fileSystem.File.Delete(tempFilePath);

        return Result.Ok();
    }
}
