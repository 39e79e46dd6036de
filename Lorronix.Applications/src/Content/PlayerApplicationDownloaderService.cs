/*
 * Downloads the cloud version of an application known to the application provider, then tidies up
 * and refreshes the provider. Subclasses can call the protected overload to skip the provider
 * refresh and do it later through UpdateApplicationProvider.
 */
using FluentResults;
using Lorronix.Applications.Provider;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.File.Files;

namespace Lorronix.Applications.Content;

public class PlayerApplicationDownloaderService(
    IApplicationsDownloaderService applicationsDownloaderService,
    IApplicationsFileService applicationsFileService,
    IApplicationProvider applicationProvider) : IPlayerApplicationDownloaderService
{
    public virtual async Task<ResultBase> Download(string identifier, IProgress<float> progress, CancellationToken cancellationToken)
    {
        return await Download(identifier, progress, true, cancellationToken);
    }

    protected async Task<ResultBase> Download(string identifier, IProgress<float> progress, bool updateApplicationProvider, CancellationToken cancellationToken)
    {
        var applicationData = GetApplicationData(identifier);

        // The cloud version is the one downloaded; CloudData is assumed present for the
        // identifier.
        var downloadResult = await applicationsDownloaderService.Download(applicationData.Identifier, applicationData.CloudData!.LorronixVersion, progress, cancellationToken);
        if (!downloadResult.IsSuccess)
            return Result.Fail(downloadResult.ErrorsToString());

        var isLocalDataNull = applicationData.LocalData == null;
        if (!isLocalDataNull)
        {
            // Only major and minor are compared: local 1.2.3 to cloud 1.2.5 keeps the old file,
            // while 1.2.3 to 1.3.0 deletes the file stored for 1.2.3.
            var oldVersion = new Version(applicationData.LocalData!.LorronixVersion);
            var newVersion = new Version(applicationData.CloudData!.LorronixVersion);
            if (!oldVersion.ToString(2).Equals(newVersion.ToString(2), StringComparison.Ordinal))
                applicationsFileService.DeleteFile(applicationData.Identifier, applicationData.LocalData!.LorronixVersion, false);
        }

        // The provider is refreshed only after a successful download and any old-file cleanup.
        if (updateApplicationProvider)
            await UpdateApplicationProvider(identifier, cancellationToken);

        return Result.Ok();
    }

    protected async Task UpdateApplicationProvider(string identifier, CancellationToken cancellationToken)
    {
        await applicationProvider.Update(identifier, cancellationToken);
    }

    protected ApplicationData GetApplicationData(string identifier)
    {
        return applicationProvider.Get(identifier);
    }
}
