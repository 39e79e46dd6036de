/*
 * Keeps, per environment, the identifier and version of applications that were run, saves a new
 * run, and drops history entries whose identifiers are missing from the given available list.
 */
namespace Lorronix.Applications.Application;

public interface IApplicationHistoryService
{
    IEnumerable<ApplicationHistoryData> GetRanApplications(ApplicationEnvironments environment);

    Task SaveRanApplication(string identifier, Version version, ApplicationEnvironments environment, CancellationToken cancellationToken);

    Task RemoveFromHistoryIfNotFound(IEnumerable<string> availableIdentifiers, ApplicationEnvironments environment, CancellationToken cancellationToken);
}
