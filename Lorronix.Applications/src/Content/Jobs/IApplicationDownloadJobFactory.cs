/*
 * Builds a Quartz job detail for the given application identifier.
 */
using Quartz;

namespace Lorronix.Applications.Content.Jobs;

public interface IApplicationDownloadJobFactory
{
    IJobDetail Create(string identifier);
}
