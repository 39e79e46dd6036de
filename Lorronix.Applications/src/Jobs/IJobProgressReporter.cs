/*
 * Exposes a job's progress as a float alongside a plain progress event.
 */
namespace Lorronix.Applications.Jobs
{
    public interface IJobProgressReporter
    {
        event EventHandler OnProgress;

        float Progress { get; }
    }
}
