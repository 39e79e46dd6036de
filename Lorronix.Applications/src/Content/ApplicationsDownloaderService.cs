/*
 * Decides whether an application version needs downloading and downloads it. HasToDownload looks
 * the version up in the application provider, reports its name and size when no local file exists
 * or the stored ETag reports updates, and returns null when the local copy is current. Download
 * uses the backend client when enabled and it lists a matching player file, and otherwise hands
 * off to the Nextcloud download service. Both public methods turn exceptions into failed results.
 */
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using System.IO.Abstractions;
using System.Text;
using Lorronix.Applications.Content.Nextcloud;
using Lorronix.Content.Applications.Clients;
using Lorronix.Content.Applications.Services;
using Lorronix.Library.Content;
using Lorronix.Library.Content.ETag;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.File.Files;
using Lorronix.Metadata.Applications;

namespace Lorronix.Applications.Content;

internal sealed class ApplicationsDownloaderService(
    IApplicationsFileService applicationsFileService,
    IApplicationsProvider applicationsProvider,
    IETagService eTagService,
    IFileDownloader fileDownloader,
    IFileSystem fileSystem,
    INextcloudApplicationDownloadService nextcloudApplicationDownloadService,
    IOptions<ApplicationsProviderBackendOptions> applicationsProviderBackendOptionsAccessor,
    IServiceProvider serviceProvider,
    IStringLocalizer stringLocalizer) : IApplicationsDownloaderService
{
    /// <summary>
    /// Only files published for this platform are considered when picking a backend file.
    /// </summary>
    private const ApplicationMetadata.PlatformType Platform = ApplicationMetadata.PlatformType.Player;
    private readonly ApplicationsProviderBackendOptions _applicationsProviderBackendOptions = applicationsProviderBackendOptionsAccessor.Value;

    public async Task<Result<ApplicationDownloadData?>> HasToDownload(string identifier, string version, CancellationToken cancellationToken)
    {
        try
        {
            var getApplicationsResult = await applicationsProvider.GetAll(cancellationToken);
            if (!getApplicationsResult.IsSuccess)
                return Result.Fail<ApplicationDownloadData?>(getApplicationsResult.Errors);

            // Identifier and version must both match exactly; the first match is used.
            var application = getApplicationsResult.Value.FirstOrDefault(a => string.Equals(a.Identifier, identifier, StringComparison.Ordinal) && string.Equals(a.LorronixVersion, version, StringComparison.Ordinal))!;

            if (application == null)
            {
                // Builds a localized multi-line message: summary, the missing item, a blank line
                // and tips.
                var errorBuilder = new StringBuilder();

                errorBuilder.AppendLine(stringLocalizer["Sessions_ContentNotFoundSummary"])
                    .AppendLine(stringLocalizer["Sessions_ContentNotFoundItem", identifier, version])
                    .AppendLine()
                    .AppendLine(stringLocalizer["Sessions_ContentNotFoundTips"]);

                // TrimEnd drops the final line break left by the last AppendLine.
                return Result.Fail<ApplicationDownloadData?>(errorBuilder.ToString().TrimEnd());
            }

            // No local file at all means a download is always needed, without an ETag check.
            if (!applicationsFileService.FileExists(application.Identifier, application.LorronixVersion))
                return new ApplicationDownloadData
                {
                    Name = application.Name!,
                    Size = application.Size!.Value
                };

            var applicationFilePath = applicationsFileService.GetFilePath(application.Identifier, application.LorronixVersion, false);
            // Compares the ETag stored with the local file against the provider's ETag.
            var hasUpdateResult = await eTagService.FileHasUpdates(applicationFilePath, application.ETag!, cancellationToken);
            if (!hasUpdateResult.IsSuccess)
                return Result.Fail<ApplicationDownloadData?>(hasUpdateResult.Errors);

            // Success with a null value is how callers learn the local copy is up to date.
            if (!hasUpdateResult.Value)
                return Result.Ok<ApplicationDownloadData?>(null);

            return new ApplicationDownloadData
            {
                Name = application.Name!,
                Size = application.Size!.Value
            };
        }
        catch (Exception e)
        {
            return Result.Fail<ApplicationDownloadData?>(new Error("Failed to check if application has to be downloaded").CausedBy(e));
        }
    }

    public async Task<ResultBase> Download(string identifier, string version, IProgress<float> progress, CancellationToken cancellationToken)
    {
        try
        {
            // The client is resolved from the service provider only here, so it is needed only
            // when the backend is enabled.
            if (_applicationsProviderBackendOptions.Enabled)
            {
                var applicationsClient = serviceProvider.GetRequiredService<IApplicationsClient>();
                var applications = await applicationsClient.GetAllAsync(true, false, false, false, cancellationToken);
                var applicationModel = applications.FirstOrDefault(a => string.Equals(a.Identifier, identifier, StringComparison.Ordinal));
                if (applicationModel != null)
                {
                    // Needs both the player platform and the exact version; if either the
                    // application or the file is absent, control falls through to the Nextcloud
                    // download.
                    var fileModel = applicationModel.Files?.FirstOrDefault(f => string.Equals(f.Platform, Platform.ToString(), StringComparison.Ordinal) && f.LorronixVersion.Equals(version, StringComparison.Ordinal));
                    if (fileModel != null)
                    {
                        // The extension is taken from the file identifier so the temporary file
                        // keeps it, e.g. an identifier ending in ".virooapp" yields a temp file
                        // with that extension.
                        var fileExtension = fileSystem.Path.GetExtension(fileModel.Identifier);

                        return await DownloadApplication(fileExtension, fileModel.FileUrl, fileModel.ETag, progress, cancellationToken);
                    }
                }
            }

            return await nextcloudApplicationDownloadService.Download(identifier, version, progress, cancellationToken);
        }
        catch (ApiException<ProblemDetails> e)
        {
            // Backend problem responses surface their detail text as the error message.
            return Result.Fail(new Error(e.Result.Detail).CausedBy(e));
        }
        catch (Exception e)
        {
            return Result.Fail(new Error("Failed to download the application").CausedBy(e));
        }
    }

    private async Task<ResultBase> DownloadApplication(string fileExtension, string url, string? eTag, IProgress<float> progress, CancellationToken cancellationToken)
    {
        // A random name in the temp directory avoids clashes between downloads while keeping the
        // original extension.
        var tempApplicationFilePath = fileSystem.Path.Combine(fileSystem.Path.GetTempPath(), fileSystem.Path.GetRandomFileName() + fileExtension);

        var downloadResult = await fileDownloader.Start(new Uri(url), tempApplicationFilePath, progress, cancellationToken);
        if (!downloadResult.IsSuccess)
            return downloadResult;

        // CreateFile returns the final location, which is where the ETag is stored so later
        // HasToDownload checks find it.
        var createFileResult = await applicationsFileService.CreateFile(tempApplicationFilePath, cancellationToken);
        if (!createFileResult.IsSuccess)
            return createFileResult;

        var applicationFilePath = createFileResult.Value;

        await eTagService.Write(applicationFilePath, eTag, cancellationToken);

        // The temporary file is removed only after the file has been created and the ETag written.
        fileSystem.File.Delete(tempApplicationFilePath);

        return Result.Ok();
    }
}
