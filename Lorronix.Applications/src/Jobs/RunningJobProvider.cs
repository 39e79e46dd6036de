/*
 * Tracks Quartz jobs that are currently executing, so their execution contexts can be looked up by
 * fire instance ID. A context is stored just before its job runs and removed after it finishes,
 * whether or not the job threw. The concurrent dictionary lets scheduler threads and readers use
 * it at the same time. Lookups for unknown or finished IDs return null.
 */
using System.Collections.Concurrent;

using Quartz;

namespace Lorronix.Applications.Jobs;

internal sealed class RunningJobProvider
    : IRunningJobProvider, IJobListener
{
    private readonly ConcurrentDictionary<string, IJobExecutionContext> _running =
        new(StringComparer.Ordinal);

    public string Name => nameof(RunningJobProvider);

    public ValueTask JobToBeExecuted(
        IJobExecutionContext context,
        CancellationToken cancellationToken = default
    )
    {
        _running[context.FireInstanceId] = context;
        return ValueTask.CompletedTask;
    }

    public ValueTask JobWasExecuted(
        IJobExecutionContext context,
        JobExecutionException? jobException,
        CancellationToken cancellationToken = default
    )
    {
        _running.TryRemove(context.FireInstanceId, out _);
        return ValueTask.CompletedTask;
    }

    public IJobExecutionContext? GetJobExecutionContext(
        string fireInstanceId
    )
    {
        if (_running.TryGetValue(fireInstanceId, out var context))
        {
            return context;
        }

        return null;
    }
}
