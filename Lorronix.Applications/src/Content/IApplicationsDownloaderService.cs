/*
 * HasToDownload reports, as a result holding download data, whether a version needs fetching;
 * Download fetches it and reports progress as a float.
 */
using FluentResults;

namespace Lorronix.Applications.Content;

public interface IApplicationsDownloaderService
{
    Task<Result<ApplicationDownloadData>> HasToDownload(string identifier, string version, CancellationToken cancellationToken);

    Task<ResultBase> Download(string identifier, string version, IProgress<float> progress, CancellationToken cancellationToken);
}
