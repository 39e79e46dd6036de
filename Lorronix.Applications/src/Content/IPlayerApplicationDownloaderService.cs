/*
 * Downloads an application by its identifier alone, reports float progress and returns a result.
 */
using FluentResults;

namespace Lorronix.Applications.Content;

public interface IPlayerApplicationDownloaderService
{
    Task<ResultBase> Download(string identifier, IProgress<float> progress, CancellationToken cancellationToken);
}
