/*
 * Runs one application update in two phases: it downloads the compressed file through the
 * resolver, then extracts it, and reports each phase to subscribers as start and completion events
 * plus download progress events. Download raises them in a fixed order: download started, progress
 * while downloading, download completed, extraction started, extraction completed. The local path
 * that the resolver's download returns is the path handed to extraction.
 */
using Lorronix.Library.Core.Progress;
using Lorronix.Monitor.Library.Applications.Events;

namespace Lorronix.Monitor.Library.Applications;

/// <inheritdoc cref="IApplicationDownloader" />
internal sealed class ApplicationDownloader : IApplicationDownloader
{
    private readonly IApplicationResolver _applicationResolver;
    private readonly IProgressFactory _progressFactory;

    /// <summary>
    /// Each event starts with an empty handler, so the raising calls below need no null check even
    /// when nothing has subscribed.
    /// </summary>
    public event EventHandler<ApplicationDownloadChangedEventArgs> OnDownloadProgressChanged
        = (_, _) => { };

    public event EventHandler<ApplicationDownloadEventArgs> OnDownloadStarted
        = (_, _) => { };

    public event EventHandler<ApplicationDownloadEventArgs> OnDownloadCompleted
        = (_, _) => { };

    public event EventHandler<ApplicationExtractEventArgs> OnExtractionStarted
        = (_, _) => { };

    public event EventHandler<ApplicationExtractEventArgs> OnExtractionCompleted
        = (_, _) => { };

    public ApplicationDownloader(IApplicationResolver applicationResolver, IProgressFactory progressFactory)
    {
        _applicationResolver = applicationResolver;
        _progressFactory = progressFactory;
    }

    public async Task Download(string applicationIdentifier, string filePath, ulong serverTimestamp,
        CancellationToken cancellationToken)
    {
        // Each float the resolver reports is wrapped with the identifier and raised as a progress
        // event; which thread raises it depends on the progress factory.
        var progress = _progressFactory.Create<float>(value
            => OnDownloadProgressChanged(this, new ApplicationDownloadChangedEventArgs(applicationIdentifier, value)));

        OnDownloadStarted(this, new ApplicationDownloadEventArgs(applicationIdentifier));

        // If the download throws or is cancelled, the exception propagates and none of the later
        // completion or extraction events are raised.
        var applicationCompressedFilePath = await _applicationResolver.Download(applicationIdentifier, filePath,
            serverTimestamp, progress, cancellationToken);

        OnDownloadCompleted(this, new ApplicationDownloadEventArgs(applicationIdentifier));

        OnExtractionStarted(this, new ApplicationExtractEventArgs(applicationIdentifier));

        // Extract is synchronous, so it runs on the thread pool; the token only prevents the work
        // from starting and does not stop an extraction that is already running.
        await Task.Run(() => { _applicationResolver.Extract(applicationCompressedFilePath); }, cancellationToken);

        OnExtractionCompleted(this, new ApplicationExtractEventArgs(applicationIdentifier));
    }
}
