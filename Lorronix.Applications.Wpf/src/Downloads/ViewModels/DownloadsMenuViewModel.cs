using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Quartz;
using Lorronix.Applications.Jobs;

namespace Lorronix.Applications.Wpf.Downloads.ViewModels;

/// <summary>
/// Exposes downloads menu related information.
/// </summary>
[ExcludeFromCodeCoverage]
public partial class DownloadsMenuViewModel : ObservableObject
{
    private const string SchedulerListenerName = "DownloadsMenuViewModelSchedulerListener";

    private readonly ISchedulerFactory _schedulerFactory;
    private readonly Dictionary<JobKey, IJobDetail> _jobs;

    /// <summary>
    /// Gets or sets the downloads count.
    /// </summary>
    [ObservableProperty]
    public partial int DownloadsCount { get; set; }

    /// <summary>
    /// Starts listening to the scheduler at once; a failure to do so is logged. The design-time
    /// subclass passes no scheduler factory and listens to nothing.
    /// </summary>
    public DownloadsMenuViewModel(ISchedulerFactory schedulerFactory, ILogger<DownloadsMenuViewModel> logger)
    {
        _schedulerFactory = schedulerFactory;
        _jobs = [];

        if (schedulerFactory is not null)
        {
            _ = Initialize().ContinueWith(t => logger.LogError(t.Exception, "The downloads menu could not listen to the scheduler"),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public async Task Initialize()
    {
        // The listener calls back OnJobAdded and OnJobDeleted when scheduled jobs change.
        var schedulerListener = new SchedulerListener(SchedulerListenerName, OnJobAdded, OnJobDeleted);
        var scheduler = await _schedulerFactory.GetScheduler();
        // Each call adds another listener, so Initialize is expected to run once per instance.
        scheduler.ListenerManager.AddSchedulerListener(schedulerListener);
    }

    private Task OnJobAdded(IJobDetail jobDetail)
    {
        // The count goes up even when the key is already present, so re-adding the same job counts
        // it twice.
        _jobs[jobDetail.Key] = jobDetail;

        DownloadsCount++;

        return Task.CompletedTask;
    }

    private Task OnJobDeleted(JobKey jobKey)
    {
        // The count goes down only for known keys, so deleting unknown jobs cannot drive it below
        // the tracked set.
        if (_jobs.Remove(jobKey))
        {
            DownloadsCount--;
        }

        return Task.CompletedTask;
    }
}
