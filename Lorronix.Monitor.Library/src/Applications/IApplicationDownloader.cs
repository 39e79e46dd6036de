using Lorronix.Monitor.Library.Applications.Events;

namespace Lorronix.Monitor.Library.Applications;

/// <summary>
///     Defines a downloader of applications.
/// </summary>
public interface IApplicationDownloader
{
    /// <summary>
    /// Raised before the download begins.
    /// </summary>
    event EventHandler<ApplicationDownloadEventArgs> OnDownloadStarted;

    /// <summary>
    /// Carries the identifier and the reported progress value.
    /// </summary>
    event EventHandler<ApplicationDownloadChangedEventArgs> OnDownloadProgressChanged;

    event EventHandler<ApplicationDownloadEventArgs> OnDownloadCompleted;

    /// <summary>
    ///     Raised when the application extraction has started.
    /// </summary>
    event EventHandler<ApplicationExtractEventArgs> OnExtractionStarted;

    /// <summary>
    ///     Raised when the application extraction has completed.
    /// </summary>
    event EventHandler<ApplicationExtractEventArgs> OnExtractionCompleted;

    /// <summary>
    /// Downloads the application, then extracts it. Download events come before extraction events.
    /// </summary>
    Task Download(string applicationIdentifier, string filePath, ulong serverTimestamp,
        CancellationToken cancellationToken);
}
