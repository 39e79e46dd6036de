/*
 * Forwards Quartz job-added and job-deleted scheduler events to caller-supplied delegates, passing
 * the job detail or the job key. Deletions reported while the scheduler is shutting down, or after
 * it has shut down, are dropped, so the delete handler does not run for jobs removed during
 * shutdown.
 */
using Quartz;

namespace Lorronix.Applications.Jobs
{
    public class SchedulerListener : ISchedulerListener
    {
        private readonly Func<IJobDetail, Task> _onJobAdded;
        private readonly Func<JobKey, Task> _onJobDeleted;

        public string Name { get; }

        public SchedulerListener(
            string name,
            Func<IJobDetail, Task> onJobAdded,
            Func<JobKey, Task> onJobDeleted)
        {
            Name = name;
            _onJobAdded = onJobAdded;
            _onJobDeleted = onJobDeleted;
        }

        public async ValueTask JobAdded(
            IScheduler scheduler,
            IJobDetail jobDetail,
            CancellationToken cancellationToken = default)
        {
            // Neither the scheduler nor the cancellation token reaches the delegate.
            await _onJobAdded(jobDetail);
        }

        public async ValueTask JobDeleted(
            IScheduler scheduler,
            JobKey jobKey,
            CancellationToken cancellationToken = default)
        {
            if (scheduler.Status == SchedulerStatus.ShuttingDown || scheduler.Status == SchedulerStatus.Shutdown) return;
            await _onJobDeleted(jobKey);
        }
    }
}
