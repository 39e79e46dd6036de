/*
 * Registers the running-job tracker as a job listener on the Quartz scheduler obtained when the
 * host starts, so its bookkeeping covers only jobs fired after StartAsync has run. StopAsync does
 * nothing and leaves the listener registered.
 */
using Microsoft.Extensions.Hosting;

using Quartz;

namespace Lorronix.Applications.Jobs;

internal sealed class JobsHostedService : IHostedService
{
    private readonly RunningJobProvider _runningJobProvider;
    private readonly ISchedulerFactory _schedulerFactory;

    public JobsHostedService(
        RunningJobProvider runningJobProvider,
        ISchedulerFactory schedulerFactory
    )
    {
        _runningJobProvider = runningJobProvider;
        _schedulerFactory = schedulerFactory;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        var scheduler = await _schedulerFactory.GetScheduler(cancellationToken);

        scheduler.ListenerManager.AddJobListener(_runningJobProvider);
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
