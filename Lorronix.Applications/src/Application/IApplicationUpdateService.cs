/*
 * CheckUpdates returns whether an update is needed. The events report the check's outcome,
 * download progress as a float, lack of disk space, a download error and a finished download.
 */
using Lorronix.Applications.Application.Events;

namespace Lorronix.Applications.Application;

public interface IApplicationUpdateService
{
    event EventHandler<ApplicationUpdatesCheckedEventArgs>? OnApplicationUpdatesChecked;

    event EventHandler<ApplicationDownloadProgressChangedEventArgs>? OnApplicationDownloadProgressChanged;

    event EventHandler? OnDownloadNoSpaceLeft;

    event EventHandler? OnApplicationDownloadError;

    event EventHandler? OnApplicationDownloaded;

    Task<bool> CheckUpdates(CancellationToken cancellationToken);
}
