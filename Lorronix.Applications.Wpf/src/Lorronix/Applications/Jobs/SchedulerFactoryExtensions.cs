using Quartz;

namespace Lorronix.Applications.Jobs;

/// <summary>
/// Looks up a job of the scheduler by its job and trigger keys.
/// </summary>
public static class SchedulerFactoryExtensions
{
    /// <summary>
    /// The job's detail while it is waiting to fire or executing; otherwise null.
    /// </summary>
    public static async Task<IJobDetail?> GetJobDetail(this ISchedulerFactory schedulerFactory, string jobName, string jobGroup,
        string triggerName, string triggerGroup, CancellationToken cancellationToken)
    {
        if (!await schedulerFactory.IsWaitingOrExecuting(jobName, jobGroup, triggerName, triggerGroup, cancellationToken))
        {
            return null;
        }

        var scheduler = await schedulerFactory.GetScheduler(cancellationToken);
        return await scheduler.GetJobDetail(new JobKey(jobName, jobGroup), cancellationToken);
    }

    /// <summary>
    /// The job's fire instance while it executes (its FireInstanceId identifies the run); otherwise null.
    /// </summary>
    public static async Task<FireInstance?> GetJobFireInstance(this ISchedulerFactory schedulerFactory, string jobName,
        string jobGroup, CancellationToken cancellationToken)
    {
        var scheduler = await schedulerFactory.GetScheduler(cancellationToken);
        var fireInstances = await scheduler.QueryFireInstances(
            new FireInstanceQuery { Job = new JobKey(jobName, jobGroup), State = FireInstanceState.Executing }, cancellationToken);
        return fireInstances.Items.FirstOrDefault();
    }

    /// <summary>
    /// True while the trigger waits to fire (or is blocked) or the job executes.
    /// </summary>
    public static async Task<bool> IsWaitingOrExecuting(this ISchedulerFactory schedulerFactory, string jobName, string jobGroup,
        string triggerName, string triggerGroup, CancellationToken cancellationToken)
    {
        var scheduler = await schedulerFactory.GetScheduler(cancellationToken);
        var triggerState = await scheduler.GetTriggerState(new TriggerKey(triggerName, triggerGroup), cancellationToken);

        return triggerState is TriggerState.Normal or TriggerState.Blocked
               || await schedulerFactory.GetJobFireInstance(jobName, jobGroup, cancellationToken) is not null;
    }
}
