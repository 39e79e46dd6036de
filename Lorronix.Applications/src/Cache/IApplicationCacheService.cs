/*
 * Adds, updates, removes and reads cached application data keyed by identifier; a lookup may
 * return null.
 */
namespace Lorronix.Applications.Cache;

public interface IApplicationCacheService
{
    Task AddOrUpdateData(ApplicationCacheData applicationData, CancellationToken cancellationToken);

    Task RemoveData(string identifier, CancellationToken cancellationToken);

    ApplicationCacheData? GetData(string identifier);
}
