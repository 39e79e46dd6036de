/*
 * Adapts two caller-supplied delegates to a Quartz job listener, so callers can react to jobs
 * starting and finishing without writing a listener class. JobToBeExecuted awaits the first
 * delegate with the context and token. JobWasExecuted awaits the second one and also passes the
 * job's exception, or null when the job succeeded.
 */
using Quartz;

namespace Lorronix.Applications.Jobs
{
    public class JobListener : IJobListener
    {
        private readonly Func<IJobExecutionContext, CancellationToken, Task> _jobToBeExecuted;
        private readonly Func<IJobExecutionContext, Exception?, CancellationToken, Task> _jobWasExecuted;

        public string Name { get; }

        public JobListener(
            string name,
            Func<IJobExecutionContext, CancellationToken, Task> jobToBeExecuted,
            Func<IJobExecutionContext, Exception?, CancellationToken, Task> jobWasExecuted)
        {
            Name = name;
            _jobToBeExecuted = jobToBeExecuted;
            _jobWasExecuted = jobWasExecuted;
        }

        public async ValueTask JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default)
        {
            await _jobToBeExecuted(context, cancellationToken);
        }

        /// <summary>
        /// A vetoed job never runs, so neither delegate is called for it.
        /// </summary>
        public ValueTask JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = default)
        {
            return ValueTask.CompletedTask;
        }

        public async ValueTask JobWasExecuted(IJobExecutionContext context, JobExecutionException? jobException, CancellationToken cancellationToken = default)
        {
            await _jobWasExecuted(context, jobException, cancellationToken);
        }
    }
}
