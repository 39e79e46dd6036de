/*
 * Wraps one application record as a bindable list entry. SetApplicationData copies the record's
 * local and cloud data into observable properties and reattaches to any Quartz download job
 * already stored under the application's identifier. Downloads run either in the background, by
 * scheduling a job whose progress flows through job and scheduler listeners into IsDownloading and
 * DownloadProgress, or in the foreground, by building and executing the job directly while a busy
 * dialog shows localized progress text. Both paths share _downloadJobDetail and _downloadTask, and
 * the listeners complete _downloadTask when a foreground call joins a job that is already running.
 * Culture changes re-resolve name and description, and image registry events keep ThumbnailBytes
 * in step with the matching image.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentResults;
using Microsoft.Extensions.Localization;
using Lorronix.Applications.ApplicationSupport;
using Lorronix.Applications.Content.Jobs;
using Lorronix.Applications.Images;
using Lorronix.Applications.Jobs;
using Lorronix.Applications.Localization;
using Lorronix.Applications.Provider;
using Lorronix.Library.Dialogs;
using Lorronix.Metadata.Applications;
using Quartz;
using Quartz.Extensibility;
using Quartz.Impl;

namespace Lorronix.Applications.Wpf.ViewModels;

/// <summary>
/// Represents an view model for an application entry in a list.
/// </summary>
[ExcludeFromCodeCoverage]
public partial class ApplicationViewModel : ObservableObject, IAsyncDisposable
{
  /// <summary>
  /// Combined with Identifier both when the scheduler listener is added and when it is removed, so
  /// the two places must build the same name.
  /// </summary>
  private const string SchedulerListenerName = "ApplicationViewModelSchedulerListener";

  private readonly IApplicationDownloadJobFactory _applicationDownloadJobFactory;
  private readonly IApplicationSupportChecker _applicationSupportChecker;
  private readonly IBusyDialogService _busyDialogService;
  private readonly IJobFactory _jobFactory;
  private readonly ILoadableImageRegistry _loadableImageRegistry;
  private readonly ILocalizationService _localizationService;
  private readonly IRunningJobProvider _runningJobProvider;
  private readonly ISchedulerFactory _schedulerFactory;
  protected readonly IStringLocalizer _stringLocalizer;

  private ApplicationData _applicationData;
  private ILoadableImage _loadableImage;

  /// <summary>
  /// Job detail for this identifier, set by the lookup in SetApplicationData or by either download
  /// path; while it is null, job subscription, unsubscription and cancel do nothing.
  /// </summary>
  private IJobDetail _downloadJobDetail;
  /// <summary>
  /// Pending result of a foreground download; it is non-null only while DoForegroundDownload awaits
  /// it, and is reset to null afterwards.
  /// </summary>
  private TaskCompletionSource<ResultBase> _downloadTask;
  private SchedulerListener _schedulerListener;

  [ObservableProperty]
  public partial int? Id { get; set; }

  [ObservableProperty]
  public partial string Identifier { get; set; }

  [ObservableProperty]
  public partial string Name { get; set; }

  [ObservableProperty]
  public partial string Description { get; set; }

  [ObservableProperty]
  public partial ApplicationMetadata.EngineType? Engine { get; set; }

  [ObservableProperty]
  public partial string DisplayEngine { get; set; }

  [ObservableProperty]
  public partial string DisplayVersion { get; set; }

  [ObservableProperty]
  public partial string CloudVersion { get; set; }

  [ObservableProperty]
  public partial string LorronixVersion { get; set; }

  [ObservableProperty]
  public partial string DisplayFileSize { get; set; }

  [ObservableProperty]
  public partial string CloudFileSize { get; set; }

  [ObservableProperty]
  public partial DateTime? DisplayDate { get; set; }

  [ObservableProperty]
  public partial DateTime? CloudDate { get; set; }

  [ObservableProperty]
  public partial byte[] ThumbnailBytes { get; set; }

  [ObservableProperty]
  public partial bool IsDownloaded { get; set; }

  [ObservableProperty]
  public partial bool IsDownloadedFromCloud { get; set; }

  [ObservableProperty]
  public partial bool IsDownloadAvailable { get; set; }

  [ObservableProperty]
  public partial bool IsUpdated { get; set; }

  [ObservableProperty]
  public partial bool DisplayIsSecureApplication { get; set; }

  [ObservableProperty]
  public partial ApplicationSupportTypes ApplicationSupport { get; set; }

  [ObservableProperty]
  public partial string CreatedBy { get; set; }

  [ObservableProperty]
  public partial string CreatedByOrganization { get; set; }

  [ObservableProperty]
  public partial IEnumerable<CultureInfo> AvailableLanguages { get; set; }

  [ObservableProperty]
  public partial IEnumerable<string> Tags { get; set; }

  [ObservableProperty]
  public partial bool IsDownloading { get; set; }

  /// <summary>
  /// Raw progress value copied from the job's reporter, reset to zero when a background download
  /// starts or a download is cancelled.
  /// </summary>
  [ObservableProperty]
  public partial float DownloadProgress { get; set; }

  public ApplicationViewModel(IApplicationDownloadJobFactory applicationDownloadJobFactory, IApplicationSupportChecker applicationSupportChecker, IBusyDialogService busyDialogService, IJobFactory jobFactory, ILoadableImageRegistry loadableImageRegistry, ILocalizationService localizationService, IRunningJobProvider runningJobProvider, ISchedulerFactory schedulerFactory, IStringLocalizer stringLocalizer)
  {
    _applicationDownloadJobFactory = applicationDownloadJobFactory;
    _applicationSupportChecker = applicationSupportChecker;
    _busyDialogService = busyDialogService;
    _jobFactory = jobFactory;
    _localizationService = localizationService;
    _runningJobProvider = runningJobProvider;
    _schedulerFactory = schedulerFactory;
    _stringLocalizer = stringLocalizer;
    _loadableImageRegistry = loadableImageRegistry;

    // Handlers are attached only for injected services; DisposeAsync detaches them behind the same
    // null checks.
    if (_localizationService != null)
    {
      _localizationService.OnCultureChanged += OnCultureChanged;
    }
    else
    {
      _localizationService = null;
    }

    if (_loadableImageRegistry != null)
    {
      _loadableImageRegistry.OnLoadableImageRemoved += OnLoadableImageRemoved;
      _loadableImageRegistry.OnLoadableImageAdded += OnLoadableImageAdded;
    }
    else
    {
      _loadableImageRegistry = null;
    }
  }

  /// <summary>
  /// Must run before any download or cancel call, because every job lookup keys on Identifier,
  /// which UpdateProperties sets from the record.
  /// </summary>
  public async Task SetApplicationData(ApplicationData applicationData, CancellationToken cancellationToken)
  {
    _applicationData = applicationData;
    // Runs before UpdateProperties reads the record's collections such as Locales and Tags.
    _applicationData.EnsureValidCollections();

    await UpdateProperties(cancellationToken);

    // Finds a job already stored under this identifier, so a view model recreated while a download
    // is queued or running can reattach; a null result makes SubscribeToJobEvents do nothing.
    _downloadJobDetail = await _schedulerFactory.GetJobDetail(Identifier, "ApplicationDownloadJobGroup",
      Identifier, "ApplicationDownloadTriggerGroup", cancellationToken);
    await SubscribeToJobEvents(cancellationToken);

    var jobExecutionContext = default(IJobExecutionContext);

    // Progress is read from the live job instance only when a fire instance exists; otherwise, or
    // when the instance is not a progress reporter, it starts at zero.
    var jobFireInstance =
      await _schedulerFactory.GetJobFireInstance(Identifier, "ApplicationDownloadJobGroup", cancellationToken);

    if (jobFireInstance != null)
    {
      jobExecutionContext = _runningJobProvider.GetJobExecutionContext(jobFireInstance.FireInstanceId);
    }

    DownloadProgress = (jobExecutionContext?.JobInstance as IJobProgressReporter)?.Progress ?? .0f;

    // Shows the progress UI when the job is waiting or executing, independent of whether a running
    // instance was found above.
    await SetJobProgressVisibility(cancellationToken);
  }

  [RelayCommand]
  public async Task CancelDownload()
  {
    // Nothing can be cancelled until a job detail has been found or created.
    if (_downloadJobDetail is null)
    {
      return;
    }

    // Listeners are removed first so the interruption or deletion below feeds no progress or state
    // back into this instance.
    await UnsubscribeJobEvents(CancellationToken.None);

    var scheduler = await _schedulerFactory.GetScheduler();
    var jobFireInstance =
      await _schedulerFactory.GetJobFireInstance(Identifier, "ApplicationDownloadJobGroup", CancellationToken.None);

    // A running job is interrupted through its fire instance; a job that has not fired yet is
    // deleted from the scheduler, which also removes its triggers.
    if (jobFireInstance != null)
    {
      await scheduler.InterruptFireInstance(jobFireInstance.FireInstanceId);
    }
    else
    {
      await scheduler.DeleteJob(_downloadJobDetail.Key);
    }

    // State is reset here directly, since the listener callbacks that would otherwise do it were
    // removed above.
    IsDownloading = false;
    DownloadProgress = .0f;
  }

  /// <summary>
  /// Download and Update differ only in the localized format key used for the foreground busy text.
  /// </summary>
  public async Task<ResultBase> Download(bool inBackground, CancellationToken cancellationToken)
  {
    return await Download("Application_DownloadProgressFormat", inBackground, cancellationToken);
  }

  public async Task<ResultBase> Update(bool inBackground, CancellationToken cancellationToken)
  {
    return await Download("Application_UpdateProgressFormat", inBackground, cancellationToken);
  }

  private async Task<ResultBase> Download(string progressTextIdentifier, bool inBackground,
    CancellationToken cancellationToken)
  {
    // Background mode returns success as soon as the job is scheduled; the real outcome shows up
    // only through IsDownloading and the refreshed properties when the job listener sees it
    // finish.
    if (inBackground)
    {
      await StartBackgroundDownload(cancellationToken);

      return Result.Ok();
    }

    return await StartForegroundDownload(progressTextIdentifier, cancellationToken);
  }

  private async Task StartBackgroundDownload(CancellationToken cancellationToken)
  {
    // A fresh job detail is created for each background start, replacing any found earlier, and
    // listeners are attached before scheduling so the start of execution is not missed.
    _downloadJobDetail = _applicationDownloadJobFactory.Create(Identifier);
    await SubscribeToJobEvents(cancellationToken);
    await SetJobProgressVisibility(cancellationToken);

    // Trigger name and group match those used by the lookups, so later GetJobDetail,
    // IsWaitingOrExecuting and cancel calls find this job.
    var trigger = TriggerBuilder.Create()
      .WithIdentity(Identifier, "ApplicationDownloadTriggerGroup")
      .WithExecutionGroup("ApplicationDownloadExecutionGroup")
      .StartNow()
      .Build();

    var scheduler = await _schedulerFactory.GetScheduler(cancellationToken);

    // Set before ScheduleJob so the UI shows the download at once instead of waiting for the job
    // listener's start callback.
    DownloadProgress = .0f;
    IsDownloading = true;

    await scheduler.ScheduleJob(_downloadJobDetail, trigger, cancellationToken: cancellationToken);
  }

  private async Task<ResultBase> StartForegroundDownload(string progressTextIdentifier,
    CancellationToken cancellationToken)
  {
    var progressLabelFormat = _stringLocalizer.GetString(progressTextIdentifier);
    // Attached for the duration of this download and detached in the finally block so it does not
    // outlive it.
    var cultureChangedCallback = new EventHandler((_, _) =>
    {
      progressLabelFormat = _stringLocalizer.GetString(progressTextIdentifier);
    });

    _localizationService.OnCultureChanged += cultureChangedCallback;

    try
    {
      // The dialog is cleared both after a result is returned and when cancellation propagates.
      _busyDialogService.ShowBusyDialog();

      var downloadResult = await DoForegroundDownload(progressLabelFormat, cancellationToken);
      _busyDialogService.ClearDialog();

      if (downloadResult.IsSuccess)
      {
        // Properties are re-read from the record only on success; a failed result leaves them
        // unchanged.
        await UpdateProperties(cancellationToken);
      }

      return downloadResult;
    }
    catch (OperationCanceledException)
    {
      _busyDialogService.ClearDialog();

      throw;
    }
    finally
    {
      _localizationService.OnCultureChanged -= cultureChangedCallback;
    }
  }

  private async Task<ResultBase> DoForegroundDownload(string progressLabelFormat, CancellationToken cancellationToken)
  {
    var scheduler = await _schedulerFactory.GetScheduler(cancellationToken);

    // Reuses a job stored under this identifier, for example one already scheduled in the
    // background, and creates a new detail only when none exists.
    _downloadJobDetail = await _schedulerFactory.GetJobDetail(Identifier, "ApplicationDownloadJobGroup",
      Identifier, "ApplicationDownloadTriggerGroup", cancellationToken);

    if (_downloadJobDetail == null)
    {
      _downloadJobDetail = _applicationDownloadJobFactory.Create(Identifier);
    }

    // Listeners are attached for both branches below; when joining a running job they are what
    // completes _downloadTask.
    await SubscribeToJobEvents(cancellationToken);

    // On cancellation the scheduler is asked to interrupt jobs with this key; a job executed
    // inline below also receives the same token through Execute.
    cancellationToken.Register(() =>
    {
      if (_downloadJobDetail != null)
      {
        scheduler.Interrupt(_downloadJobDetail.Key, cancellationToken);
      }
    });

    // Completed either below after inline execution or by a job or scheduler listener when joining
    // a job that is already running.
    _downloadTask = new TaskCompletionSource<ResultBase>();
    var job = default(IJob);

    var jobFireInstance = await _schedulerFactory.GetJobFireInstance(Identifier, "ApplicationDownloadJobGroup", cancellationToken);

    // No fire instance means no scheduled run is executing, so the job is built through the job
    // factory and executed on this call instead of by the scheduler.
    if (jobFireInstance == null)
    {
      // A trigger bound to the job detail and a fired bundle stamped with the current time stand
      // in for what the scheduler would pass the factory when firing.
      var trigger = (IOperableTrigger)TriggerBuilder.Create(scheduler.TimeProvider).ForJob(_downloadJobDetail).Build();

      var triggerFiredBundle = new TriggerFiredBundle
      {
        JobDetail = _downloadJobDetail,
        Trigger = trigger,
        Calendar = null,
        Recovering = false,
        FireTimeUtc = DateTimeOffset.UtcNow,
        ScheduledFireTimeUtc = DateTimeOffset.UtcNow,
        NextFireTimeUtc = null,
        PreviousFireTimeUtc = null,
      };

      var jobScope = await _jobFactory.CreateJob(triggerFiredBundle, scheduler, cancellationToken);

      job = jobScope.Job;
      (job as IJobProgressReporter).OnProgress += OnForegroundDownloadProgress;

      var jobExecutionContext = new JobExecutionContextImpl(scheduler, triggerFiredBundle, job);

      // Any exception from Execute, cancellation included, becomes a failed result carrying the
      // exception as its cause instead of propagating.
      try
      {
        await job.Execute(jobExecutionContext, cancellationToken);
        _downloadTask.SetResult(Result.Ok());
      }
      catch (Exception e)
      {
        _downloadTask.SetResult(Result.Fail(new Error(string.Empty).CausedBy(e)));
      }
    }
    else
    {
      // Joining a running job only hooks progress here; completion arrives through the listeners
      // attached in SubscribeToJobEvents.
      var jobExecutionContext = _runningJobProvider.GetJobExecutionContext(jobFireInstance.FireInstanceId);
      (jobExecutionContext?.JobInstance as IJobProgressReporter).OnProgress += OnForegroundDownloadProgress;
    }

    // After the await, _downloadTask is cleared so later listener callbacks skip it through their
    // null-conditional calls.
    var downloadResult = await _downloadTask.Task;

    _downloadTask = null;

    if (jobFireInstance == null)
    {
      (job as IJobProgressReporter).OnProgress -= OnForegroundDownloadProgress;
    }
    else
    {
      // The running job's context is looked up again because the job may have finished; the
      // handler is removed only if a reporter is still reachable.
      var jobExecutionContext = _runningJobProvider.GetJobExecutionContext(jobFireInstance.FireInstanceId);
      var jobProgressReporter = jobExecutionContext?.JobInstance as IJobProgressReporter;

      if (jobProgressReporter != null)
      {
        jobProgressReporter.OnProgress -= OnForegroundDownloadProgress;
      }
    }

    return downloadResult;

    void OnForegroundDownloadProgress(object sender, EventArgs args)
    {
      var jobProgressReporter = sender as IJobProgressReporter;
      // The format receives Name as argument 0 and the progress rounded to an int as argument 1,
      // so a progress of 42.6 is shown as 43.
      var progressLabelText = string.Format(CultureInfo.CurrentUICulture, progressLabelFormat, Name,
        Convert.ToInt32(jobProgressReporter.Progress));

      _busyDialogService.SetText(progressLabelText);
    }
  }

  /// <summary>
  /// Derives the display properties from the record, preferring local data over cloud data for
  /// version, date, size, engine and Lorronix version; at least one of LocalData and CloudData is
  /// expected to be present.
  /// </summary>
  protected virtual Task UpdateProperties(CancellationToken cancellationToken)
  {
    ResolveLocalizedData();

    Id = _applicationData.Id;
    Identifier = _applicationData.Identifier;
    IsDownloaded = _applicationData.LocalData is not null;
    // Cloud origin is inferred from a non-empty ETag on the local data.
    IsDownloadedFromCloud = IsDownloaded && !string.IsNullOrEmpty(_applicationData.LocalData.ETag);
    IsDownloadAvailable = _applicationData.CloudData is not null;
    // Up to date only when both ETags exist and match ordinally; a local copy without an ETag
    // never counts as updated.
    IsUpdated = IsDownloadedFromCloud && IsDownloadAvailable &&
                _applicationData.LocalData.ETag.Equals(_applicationData.CloudData.ETag, StringComparison.Ordinal);
    DisplayVersion = IsDownloaded
      ? _applicationData.LocalData.ApplicationVersion
      : _applicationData.CloudData.ApplicationVersion;
    DisplayDate = IsDownloaded ? _applicationData.LocalData.Modified : _applicationData.CloudData.Modified;
    LorronixVersion = IsDownloaded ? _applicationData.LocalData.LorronixVersion : _applicationData.CloudData.LorronixVersion;

    var fileSize = IsDownloaded ? _applicationData.LocalData.Size : _applicationData.CloudData.Size;
    DisplayFileSize = GetHumanReadableSize(fileSize);

    // Always taken from the cloud side, and null when there is no cloud data.
    CloudDate = _applicationData.CloudData?.Modified;

    // CloudVersion and CloudFileSize are assigned only when cloud data exists; otherwise they keep
    // earlier values.
    if (IsDownloadAvailable)
    {
      CloudVersion = _applicationData.CloudData.ApplicationVersion;
      CloudFileSize = GetHumanReadableSize(_applicationData.CloudData.Size);
    }

    // The secure flag checks the local file extension when downloaded, and the cloud one only when
    // nothing is downloaded.
    var isLocallyDownloadedAndSecure = IsDownloaded &&
                                       _applicationData.LocalData.FileExtension.Equals(".virooapp",
                                         StringComparison.Ordinal);

    var isCloudDownloadedAndSecure = !IsDownloaded && IsDownloadAvailable &&
                                     _applicationData.CloudData.FileExtension.Equals(".virooapp",
                                       StringComparison.Ordinal);

    DisplayIsSecureApplication = isLocallyDownloadedAndSecure || isCloudDownloadedAndSecure;

    Engine = IsDownloaded ? _applicationData.LocalData.Engine : _applicationData.CloudData.Engine;

    // LorronixVersion must parse as a System.Version, for example "2.1.0".
    ApplicationSupport =
      _applicationSupportChecker.Check(Engine, new Version(LorronixVersion));

    // CreatedBy is set only when both names are non-empty; otherwise it keeps its previous value.
    if (!string.IsNullOrEmpty(_applicationData.CreatedByFirstName) &&
        !string.IsNullOrEmpty(_applicationData.CreatedByLastName))
    {
      CreatedBy = _applicationData.CreatedByFirstName + " " + _applicationData.CreatedByLastName;
    }

    CreatedByOrganization = _applicationData.CreatedByOrganization;
    Tags = _applicationData.Tags;
    // Select is lazy, so new CultureInfo objects are built each time the sequence is enumerated.
    AvailableLanguages = _applicationData.Locales.Select(l => new CultureInfo(l));

    DisplayEngine = IsDownloaded
      ? FormatEngine(Engine, _applicationData.LocalData.EngineVersion)
      : FormatEngine(Engine, _applicationData.CloudData.EngineVersion);

    // A null result is allowed: SubscribeToImageEvents ignores it and OnLoadableImageAdded can
    // attach the image once it is registered.
    _loadableImage = _loadableImageRegistry.Get(Identifier);
    SubscribeToImageEvents();

    return Task.CompletedTask;

    // Returns null without an engine, the engine name alone without a version, and otherwise both
    // joined by one space, such as a version "2021.3" appended after the engine name.
    string FormatEngine(ApplicationMetadata.EngineType? engine, string engineVersion)
    {
      if (engine == null)
      {
        return null;
      }

      return string.IsNullOrEmpty(engineVersion) ? engine.ToString() : $"{engine} {engineVersion}";
    }
  }

  /// <summary>
  /// Uses binary units in the localization service's current culture, so 1536 bytes comes out as
  /// 1.5 KiB.
  /// </summary>
  private string GetHumanReadableSize(long value)
  {
    return ByteSize.FromBytes(value).ToBinaryString(_localizationService.CurrentCulture);
  }

  /// <summary>
  /// Only name and description follow the new culture here; sizes already formatted keep the old
  /// culture until UpdateProperties runs again.
  /// </summary>
  private void OnCultureChanged(object sender, EventArgs e)
  {
    ResolveLocalizedData();
  }

  private void ResolveLocalizedData()
  {
    if (_applicationData is null)
    {
      return;
    }

    _applicationData.Name.TryGetValue(
      _localizationService.CurrentCulture.Name,
      _localizationService.DefaultCulture.Name, out var name);

    _applicationData.Description.TryGetValue(
      _localizationService.CurrentCulture.Name,
      _localizationService.DefaultCulture.Name, out var description);

    Name = name;
    Description = description;

    // Raises a change for AvailableLanguages without changing its value, so bindings re-evaluate
    // it after a culture switch.
    OnPropertyChanged(nameof(AvailableLanguages));
  }

  private void OnLoadableImageAdded(object sender, LoadableImageEventArgs e)
  {
    // Ordinal match on the identifier, so events for other applications' images are ignored.
    if (e.LoadableImage.Identifier.Equals(Identifier, StringComparison.Ordinal))
    {
      _loadableImage = e.LoadableImage;
      SubscribeToImageEvents();
    }
  }

  private void OnLoadableImageRemoved(object sender, LoadableImageEventArgs e)
  {
    if (e.LoadableImage.Identifier.Equals(Identifier, StringComparison.Ordinal))
    {
      // The thumbnail is cleared and handlers detached before the reference is dropped, so the
      // removed image no longer updates this view model.
      ThumbnailBytes = null;
      UnsubscribeToImageEvents();
      _loadableImage = null;
    }
  }

  private void OnImageLoadCompleted(object sender, LoadableImageEventArgs e)
  {
    // Reads the bytes from the held image, not from the event arguments.
    ThumbnailBytes = _loadableImage.Bytes;
  }

  private void OnImageLoadFailed(object sender, LoadableImageEventArgs e)
  {
    ThumbnailBytes = null;
  }

  private void SubscribeToImageEvents()
  {
    if (_loadableImage is not null)
    {
      _loadableImage.OnLoadCompleted += OnImageLoadCompleted;
      _loadableImage.OnLoadFailed += OnImageLoadFailed;
    }
  }

  private void UnsubscribeToImageEvents()
  {
    if (_loadableImage is not null)
    {
      _loadableImage.OnLoadCompleted -= OnImageLoadCompleted;
      _loadableImage.OnLoadFailed -= OnImageLoadFailed;
    }
  }

  /// <summary>
  /// Registers a job listener matched to this identifier's job key and a scheduler listener, then
  /// hooks progress of an instance that is already executing.
  /// </summary>
  private async Task SubscribeToJobEvents(CancellationToken cancellationToken)
  {
    if (_downloadJobDetail is null)
    {
      return;
    }

    var scheduler = await _schedulerFactory.GetScheduler(cancellationToken);

    // The start callback hooks progress and shows the download; the end callback unhooks,
    // refreshes properties with the token it is given, and completes any pending foreground task
    // with success or a failure caused by the job's exception.
    var jobListener = new JobListener(Identifier, (context, _) =>
    {
      (context.JobInstance as IJobProgressReporter).OnProgress += OnDownloadJobProgress;
      IsDownloading = true;

      return Task.CompletedTask;
    }, async (context, e, r) =>
    {
      (context.JobInstance as IJobProgressReporter).OnProgress -= OnDownloadJobProgress;
      IsDownloading = false;
      await UpdateProperties(r);
      _downloadTask?.SetResult(e is null ? Result.Ok() : Result.Fail(new Error(string.Empty).CausedBy(e)));
    });

    scheduler.ListenerManager.AddJobListener(jobListener,
      Matchers.Key(new JobKey(Identifier, "ApplicationDownloadJobGroup")));

    // This callback completes the foreground task successfully when the scheduler reports a job
    // whose name equals this identifier. Its name carries the identifier, so each application
    // replaces only its own listener.
    _schedulerListener = new SchedulerListener(SchedulerListenerName + Identifier, _ => Task.CompletedTask, jobKey =>
    {
      if (jobKey.Name.Equals(Identifier, StringComparison.Ordinal))
      {
        IsDownloading = false;
        _downloadTask?.SetResult(Result.Ok());
      }

      return Task.CompletedTask;
    });

    scheduler.ListenerManager.AddSchedulerListener(_schedulerListener);

    // Covers a job that is already executing, since the start callback above fires only for
    // executions that begin after registration.
    var jobFireInstance = await _schedulerFactory.GetJobFireInstance(Identifier, "ApplicationDownloadJobGroup", cancellationToken);

    if (jobFireInstance != null)
    {
      var jobExecutionContext = _runningJobProvider.GetJobExecutionContext(jobFireInstance.FireInstanceId);
      var jobProgressReporter = jobExecutionContext?.JobInstance as IJobProgressReporter;

      if (jobProgressReporter != null)
      {
        jobProgressReporter.OnProgress += OnDownloadJobProgress;
      }
    }
  }

  private async Task UnsubscribeJobEvents(CancellationToken cancellationToken)
  {
    if (_downloadJobDetail is null)
    {
      return;
    }

    var scheduler = await _schedulerFactory.GetScheduler(cancellationToken);
    // Removal is by name. The job listener is named after the identifier, and the scheduler
    // listener after the shared constant and the identifier.
    scheduler.ListenerManager.RemoveJobListener(Identifier);
    scheduler.ListenerManager.RemoveSchedulerListener(SchedulerListenerName + Identifier);

    // Detaches progress from a still running instance, which the job listener's end callback would
    // otherwise have done.
    var jobFireInstance = await _schedulerFactory.GetJobFireInstance(Identifier, "ApplicationDownloadJobGroup", cancellationToken);

    if (jobFireInstance != null)
    {
      var jobExecutionContext = _runningJobProvider.GetJobExecutionContext(jobFireInstance.FireInstanceId);
      var jobProgressReporter = jobExecutionContext?.JobInstance as IJobProgressReporter;

      if (jobProgressReporter != null)
      {
        jobProgressReporter.OnProgress -= OnDownloadJobProgress;
      }
    }
  }

  /// <summary>
  /// The sender is expected to be the job's progress reporter; its value is copied unchanged into
  /// the bound property.
  /// </summary>
  private void OnDownloadJobProgress(object sender, EventArgs e)
  {
    var jobProgressReporter = sender as IJobProgressReporter;
    DownloadProgress = jobProgressReporter.Progress;
  }

  /// <summary>
  /// IsDownloading follows the scheduler's view of whether this job's trigger is waiting or the job
  /// is executing.
  /// </summary>
  private async Task SetJobProgressVisibility(CancellationToken cancellationToken)
  {
    IsDownloading = await _schedulerFactory.IsWaitingOrExecuting(
      Identifier, "ApplicationDownloadJobGroup",
      Identifier, "ApplicationDownloadTriggerGroup", cancellationToken);
  }

  /// <summary>
  /// Image, culture and registry handlers are detached first, then job listeners with
  /// CancellationToken.None so that step cannot be cancelled.
  /// </summary>
  public async ValueTask DisposeAsync()
  {
    UnsubscribeToImageEvents();

    if (_localizationService != null)
    {
      _localizationService.OnCultureChanged -= OnCultureChanged;
    }

    if (_loadableImageRegistry != null)
    {
      _loadableImageRegistry.OnLoadableImageRemoved -= OnLoadableImageRemoved;
      _loadableImageRegistry.OnLoadableImageAdded -= OnLoadableImageAdded;
    }

    await UnsubscribeJobEvents(CancellationToken.None);

    GC.SuppressFinalize(this);
  }
}
