/*
 * Keeps the last selected applications separately for cloud and local environments; either list
 * may be null.
 */
namespace Lorronix.Applications.Application;

public class ApplicationUserOptions
{
    public IEnumerable<ApplicationHistoryData>? LastSelectedCloudApplications { get; set; }

    public IEnumerable<ApplicationHistoryData>? LastSelectedLocalApplications { get; set; }
}
