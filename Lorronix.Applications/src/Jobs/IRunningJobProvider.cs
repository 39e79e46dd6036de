/*
 * Looks up a Quartz job execution context by its fire instance id.
 */
using Quartz;

namespace Lorronix.Applications.Jobs
{
    public interface IRunningJobProvider
    {
        IJobExecutionContext GetJobExecutionContext(string fireInstanceId);
    }
}
