/*
 * Downloads one version of an application identifier, reports float progress and returns a result.
 */
using FluentResults;

namespace Lorronix.Applications.Content.Nextcloud;

public interface INextcloudApplicationDownloadService
{
    Task<ResultBase> Download(string identifier, string version, IProgress<float> progress, CancellationToken cancellationToken);
}
