/*
 * Options for the job queue; holds the maximum number of concurrent application downloads.
 */
namespace Lorronix.Applications.Jobs
{
    public class JobQueueOptions
    {
        public int MaxConcurrentApplicationDownload { get; set; }
    }
}
