/*
 * Wraps a NetSparkle SparkleUpdater so callers can check for, size, download and install an update
 * through awaitable methods. Initialize builds the updater from the injected downloaders,
 * verifier, logger and options, and must run before the other methods. CheckForUpdates stores the
 * update info, and the size, path, download and install methods act on its first update item.
 * Download and Install turn the updater's events into tasks: one-shot handlers complete a
 * TaskCompletionSource and then unsubscribe themselves.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using Lorronix.Applications.Application;

namespace Lorronix.Applications.Updates;

internal sealed class ApplicationUpdater : IApplicationUpdater
{
    public ApplicationUpdater(IAppCastDataDownloader appCastDataDownloader,
        IApplicationExitService applicationExitService,
        ILogger logger,
        IOptions<LorronixSparkleOptions> sparkleOptionsAccessor,
        ISignatureVerifier signatureVerifier,
        IUpdateDownloader updateDownloader)
    {
        _appCastDataDownloader = appCastDataDownloader;
        _applicationExitService = applicationExitService;
        _logger = logger;
        _sparkleOptions = sparkleOptionsAccessor.Value;
        _signatureVerifier = signatureVerifier;
        _updateDownloader = updateDownloader;
    }

    /// <summary>
    /// Resolves the appcast file name against baseAddress using standard relative Uri rules. A base
    /// ending in "/updates/" gives ".../updates/&lt;name&gt;", while "/updates" without the
    /// trailing slash drops that segment and gives ".../&lt;name&gt;".
    /// </summary>
    public void Initialize(Uri baseAddress)
    {
        this._sparkleUpdater = new SparkleUpdater(
            appcast: new Uri(baseAddress, _sparkleOptions.AppCastFileName).OriginalString,
            signatureVerifier: this._signatureVerifier,
            referenceAssembly: _sparkleOptions.ReferenceAssembly)
        {
            AppCastDataDownloader = _appCastDataDownloader,
            UpdateDownloader = _updateDownloader,
            TmpDownloadFilePath = _sparkleOptions.DownloadsPath,
            LogWriter = _logger,
            CustomInstallerArguments = _sparkleOptions.InstallerArguments,
        };
    }
    
    public async Task<bool> CheckForUpdates(CancellationToken cancellationToken)
    {
        // Replaces any earlier result. The later methods read Updates[0] from this value, so a new
        // check changes which item they act on.
        this._updateInfo = await this._sparkleUpdater!.CheckForUpdatesQuietly();

        return this._updateInfo.Status == UpdateStatus.UpdateAvailable;
    }

    /// <summary>
    /// Yields null when no check has run yet; otherwise it reads the first update's size.
    /// </summary>
    public Task<long?> GetUpdateSize(CancellationToken cancellationToken)
        => Task.FromResult(this._updateInfo?.Updates[0].UpdateSize);
    
    public async Task<string?> GetDownloadPath(CancellationToken cancellationToken)
        => await this._sparkleUpdater!.GetDownloadPathForAppCastItem(this._updateInfo?.Updates[0]);
    
    public async Task<string?> Download(IProgress<float> progress, CancellationToken cancellationToken)
    {
        // The finish or error handler below completes this, so the returned task waits for the
        // download events and not only for InitAndBeginDownload.
        var tcs = new TaskCompletionSource<string?>();
        
        var updateItem = this._updateInfo?.Updates[0];
        
        // Declared as null first so that each handler can refer to all four delegates when
        // removing them.
        NetSparkleUpdater.DownloadEvent? downloadStarted = null;
        NetSparkleUpdater.ItemDownloadProgressEvent? downloadMadeProgress = null;
        NetSparkleUpdater.DownloadEvent? downloadFinished = null;
        NetSparkleUpdater.DownloadErrorEvent? downloadHadError = null;
        
        // On error the result is null and no exception is thrown. Every handler is removed so that
        // a later Download call starts with a fresh set.
        downloadHadError = (_, _, _) =>
        {
            this._sparkleUpdater!.DownloadStarted -= downloadStarted;
            this._sparkleUpdater!.DownloadMadeProgress -= downloadMadeProgress;
            this._sparkleUpdater!.DownloadFinished -= downloadFinished;
            this._sparkleUpdater!.DownloadHadError -= downloadHadError;
            
            tcs.SetResult(null);
        };
        
        // Reports 0 at the start so progress resets before the first percentage arrives.
        downloadStarted = (_, _) => progress.Report(0f);
        
        downloadMadeProgress = (_, _, progressEventArgs) => progress.Report(progressEventArgs.ProgressPercentage);

        // Returns the downloaded file's path as the method result after removing all four
        // handlers.
        downloadFinished = (_, path) =>
        {
            this._sparkleUpdater!.DownloadStarted -= downloadStarted;
            this._sparkleUpdater!.DownloadMadeProgress -= downloadMadeProgress;
            this._sparkleUpdater!.DownloadFinished -= downloadFinished;
            this._sparkleUpdater!.DownloadHadError -= downloadHadError;
            
            tcs.SetResult(path);
        };
        
        this._sparkleUpdater!.DownloadStarted += downloadStarted;
        this._sparkleUpdater.DownloadMadeProgress += downloadMadeProgress;
        this._sparkleUpdater!.DownloadFinished += downloadFinished;
        this._sparkleUpdater!.DownloadHadError += downloadHadError;

        await this._sparkleUpdater.InitAndBeginDownload(updateItem!);
        
        return await tcs.Task;
    }

    public async Task<bool> Install(string filePath)
    {
        // Resolves true when the updater asks the application to close, and false when
        // installation fails.
        var tcs = new TaskCompletionSource<bool>();
        
        NetSparkleUpdater.CloseApplication? closeApplication = null;
        NetSparkleUpdater.InstallUpdateFailure? installUpdateFailed = null;
        
        // Removes both handlers, asks the exit service to end the application, and then completes
        // the task with true.
        closeApplication = () =>
        {
            this._sparkleUpdater!.CloseApplication -= closeApplication;
            this._sparkleUpdater.InstallUpdateFailed -= installUpdateFailed;
            
            this._applicationExitService.Exit();
            tcs.SetResult(true);
        };
        
        // Removes both handlers and completes the task with false.
        installUpdateFailed = (_, _) =>
        {
            this._sparkleUpdater!.CloseApplication -= closeApplication;
            this._sparkleUpdater.InstallUpdateFailed -= installUpdateFailed;
            
            tcs.SetResult(false);
            
            return false;
        };
        
        this._sparkleUpdater!.CloseApplication += closeApplication;
        this._sparkleUpdater!.InstallUpdateFailed += installUpdateFailed;
        
        await this._sparkleUpdater.InstallUpdate(this._updateInfo?.Updates[0]!, filePath);

        return await tcs.Task;
    }
    
    private readonly NetSparkleUpdater.Interfaces.IAppCastDataDownloader _appCastDataDownloader;
    private NetSparkleUpdater.SparkleUpdater? _sparkleUpdater;
    private readonly Lorronix.Applications.Application.IApplicationExitService _applicationExitService;
    private readonly NetSparkleUpdater.Interfaces.ILogger _logger;
    private readonly LorronixSparkleOptions _sparkleOptions;
    private readonly NetSparkleUpdater.Interfaces.ISignatureVerifier _signatureVerifier;
    private readonly NetSparkleUpdater.Interfaces.IUpdateDownloader _updateDownloader;
    private NetSparkleUpdater.UpdateInfo? _updateInfo;
}
