/*
 * Merges the applications found on local storage with those from the cloud into one list keyed by
 * identifier, where each entry carries LocalData, CloudData or both. The full Update loads the
 * local entries, by default drops those without an ETag, fetches the cloud entries, merges the two
 * sets and sorts the result by identifier, then resolves thumbnails and prunes history. The
 * per-identifier Update re-reads one local entry and then adds, refreshes or detaches its local
 * part, removing the entry when no cloud part remains. Display data is written to the cache when
 * an entry has both parts, and after changes the history service receives the current identifiers
 * for Environment.
 */
using Lorronix.Applications.Application;
using Lorronix.Applications.Cache;
using Lorronix.Applications.Content.Provider;
using Lorronix.Applications.Provider.Modes;

namespace Lorronix.Applications.Provider;

public abstract class HybridApplicationProvider : IApplicationProvider
{
    private readonly ApplicationDataMapper _applicationDataMapper;
    private readonly IApplicationCacheService _applicationCacheService;
    private readonly IApplicationHistoryService _applicationHistoryService;
    private readonly IApplicationThumbnailService _applicationThumbnailService;

    private readonly IModeApplicationProvider _localApplicationProvider;
    private readonly IModeApplicationProvider _cloudApplicationProvider;

    /// <summary>
    /// Passed to the history service along with the identifiers. It can be overridden to scope the
    /// pruning to another environment.
    /// </summary>
    protected virtual ApplicationEnvironments Environment => ApplicationEnvironments.Cloud;

    /// <summary>
    /// Replaced with a new collection on every change instead of being modified, so a caller
    /// enumerating an earlier value sees no change in membership. The ApplicationData objects
    /// themselves are shared and are modified in place.
    /// </summary>
    public IEnumerable<ApplicationData> Applications { get; private set; } = [];

    protected HybridApplicationProvider(ApplicationDataMapper applicationDataMapper,
        IApplicationCacheService applicationCacheService,
        IApplicationHistoryService applicationHistoryService,
        IApplicationThumbnailService applicationThumbnailService,
        IModeApplicationProvider localApplicationProvider,
        IModeApplicationProvider cloudApplicationProvider)
    {
        _applicationDataMapper = applicationDataMapper;
        _applicationCacheService = applicationCacheService;
        _applicationHistoryService = applicationHistoryService;
        _applicationThumbnailService = applicationThumbnailService;
        _localApplicationProvider = localApplicationProvider;
        _cloudApplicationProvider = cloudApplicationProvider;
    }

    public ApplicationData? Get(string identifier)
    {
        return Applications.FirstOrDefault(a => a.Identifier.Equals(identifier, StringComparison.Ordinal));
    }

    public async Task Update(CancellationToken cancellationToken)
    {
        // Local entries come first because the default ResolveApplications merges the cloud
        // entries into them.
        IEnumerable<ApplicationData> localApplications = await GetLocalApplications(cancellationToken);
        IEnumerable<ApplicationData> applications = await ResolveApplications(localApplications, cancellationToken);

        Applications = applications;

        // Ordinal sorting gives a stable order across updates. For example, "b", "A", "a" becomes
        // "A", "a", "b", because uppercase letters sort before lowercase ones.
        Applications = [.. Applications.OrderBy(a => a.Identifier, StringComparer.Ordinal)];

        // Thumbnails and history both run against the final sorted list.
        await _applicationThumbnailService.ResolveThumbnails(Applications, cancellationToken);
        await UpdateApplicationHistory(cancellationToken);
    }

    public async Task<ApplicationData?> Update(string identifier, CancellationToken cancellationToken)
    {
        ApplicationData? applicationData = Applications
            .FirstOrDefault(a => a.Identifier.Equals(identifier, StringComparison.Ordinal));
        // Only the local source is asked here. Cloud data for the entry is whatever the last full
        // Update stored.
        Modes.ApplicationData? localApplicationData = await _localApplicationProvider.Update(identifier, cancellationToken);

        // There are three cases. If the local copy is gone but the entry is known, its local part
        // is detached. If a local copy exists, the entry is added or refreshed. If neither exists,
        // the result is null and nothing changes.
        if(localApplicationData is null && applicationData is not null)
        {
            return await RemoveLocalApplicationData(applicationData, cancellationToken);
        }
        else if(localApplicationData is not null)
        {
            return await AddLocalApplicationData(applicationData, localApplicationData, cancellationToken);
        }

        return null;
    }

    private async Task<ApplicationData?> RemoveLocalApplicationData(ApplicationData applicationData,
        CancellationToken cancellationToken)
    {
        // Stays the entry when cloud data remains, so the caller gets it back with only its cloud
        // part.
        ApplicationData? returnData = applicationData;
        string identifier = applicationData.Identifier;
        List<ApplicationData> applicationsList = [.. Applications];

        // Modifies the shared object in place, so the change is visible through Applications even
        // when the entry stays in the list.
        applicationData.LocalData = null;

        // With no cloud part, nothing is left to back the entry, so it leaves the list and the
        // caller receives null.
        if (applicationData.CloudData is null)
        {
            applicationsList.Remove(applicationData);
            Applications = applicationsList;
            returnData = null;
        }

        // The thumbnail cache and the data cache are cleared even when cloud data keeps the entry
        // alive.
        await _applicationThumbnailService.RemoveThumbnailCache(applicationData, cancellationToken);
        await _applicationCacheService.RemoveData(identifier, cancellationToken);
        await UpdateApplicationHistory(cancellationToken);

        return returnData;
    }

    private async Task<ApplicationData> AddLocalApplicationData(ApplicationData? applicationData,
        Modes.ApplicationData localApplicationData, CancellationToken cancellationToken)
    {
        List<ApplicationData> applicationsList = [.. Applications];

        if (applicationData is null)
        {
            // A new entry takes its Id from the local data. The local provider always sets that Id
            // to null.
            applicationData = new ApplicationData()
            {
                Id = localApplicationData.Id,
                Identifier = localApplicationData.Identifier,
                Name = localApplicationData.Name
            };

            applicationsList.Add(applicationData);
            Applications = applicationsList;
        }

        // Runs for new and existing entries alike, so LocalData always reflects the latest local
        // read.
        applicationData.LocalData = _applicationDataMapper.Map(localApplicationData);

        // Cached only when both parts are present, which matches one of the caching cases in
        // MergeApplications.
        if (applicationData.CloudData is not null)
        {
            await CacheApplicationData(applicationData, cancellationToken);
        }

        await _applicationThumbnailService.ResolveThumbnail(applicationData, cancellationToken);

        return applicationData;
    }

    protected virtual async Task<IEnumerable<ApplicationData>> ResolveApplications(
        IEnumerable<ApplicationData> localApplications, CancellationToken cancellationToken)
    {
        // Local entries without an ETag take no part in the merge and never appear in Applications
        // after a full Update.
        List<ApplicationData> localApplicationsWithEtag = RemoveApplicationsWithoutETag(localApplications);
        IEnumerable<ApplicationData> cloudApplications = await GetCloudApplications(cancellationToken);
        return await MergeApplications(localApplicationsWithEtag, cloudApplications, cancellationToken);
    }

    private async Task<IEnumerable<ApplicationData>> GetLocalApplications(CancellationToken cancellationToken)
    {
        await _localApplicationProvider.Update(cancellationToken);

        IEnumerable<Modes.ApplicationData> localApplications = _localApplicationProvider.Applications;
        List<ApplicationData> result = [];

        foreach (Modes.ApplicationData localApplication in localApplications)
        {
            // False means CloudData and Id stay null and only LocalData is set.
            ApplicationData application = MapFromModesApplicationData(localApplication, false);
            result.Add(application);
        }

        return result;
    }

    private static List<ApplicationData> RemoveApplicationsWithoutETag(IEnumerable<ApplicationData> applications)
    {
        List<ApplicationData> result = [.. applications];

        // Every entry from GetLocalApplications has LocalData set, and the null-forgiving operator
        // relies on that. Null and empty ETags are both removed. The loop enumerates the source
        // and removes from the copy, so it never changes the sequence it is enumerating.
        foreach (ApplicationData application in applications.Where(a => string.IsNullOrEmpty(a.LocalData!.ETag)))
        {
            result.Remove(application);
        }

        return result;
    }

    private async Task<IEnumerable<ApplicationData>> GetCloudApplications(CancellationToken cancellationToken)
    {
        List<ApplicationData> result = [];

        await _cloudApplicationProvider.Update(cancellationToken);
        IEnumerable<Modes.ApplicationData> cloudApplicationData = _cloudApplicationProvider.Applications;

        foreach (Modes.ApplicationData cloudApplicationDatum in cloudApplicationData)
        {
            // True means the cloud Id is kept and only CloudData is set.
            ApplicationData application = MapFromModesApplicationData(cloudApplicationDatum, true);
            result.Add(application);
        }

        return result;
    }

    private async Task<List<ApplicationData>> MergeApplications(IEnumerable<ApplicationData> localApplications,
        IEnumerable<ApplicationData> cloudApplications, CancellationToken cancellationToken)
    {
        // The list starts with the local entries, and each cloud entry is then either appended or
        // folded into a matching local entry.
        List<ApplicationData> result = [.. localApplications];

        foreach (ApplicationData cloudApplication in cloudApplications)
        {
            // Only the first local entry with the same identifier is matched.
            ApplicationData? localDuplicate = result
                .FirstOrDefault(a => a.Identifier.Equals(cloudApplication.Identifier, StringComparison.Ordinal));

            if (localDuplicate is null)
            {
                result.Add(cloudApplication);
            }
            else
            {
                // The matching local entry receives the cloud data, and the cloud object itself is
                // not added to the result.
                _applicationDataMapper.MapWithCloudData(cloudApplication, localDuplicate);
            }

            ApplicationCacheData? cacheData = _applicationCacheService.GetData(cloudApplication.Identifier);

            // The && binds tighter than ||. With no local match, both sides are false, so nothing
            // is cached and the ! below never sees null. With a match, the entry is cached when no
            // cache entry exists yet, or when it holds both local and cloud data.
            if (localDuplicate is not null && cacheData is null || (localDuplicate?.LocalData is not null &&
                localDuplicate.CloudData is not null))
            {
                await CacheApplicationData(localDuplicate!, cancellationToken);
            }
        }

        return result;
    }

    /// <summary>
    /// The mapper turns the merged entry into the cache's shape before it is stored.
    /// </summary>
    private async Task CacheApplicationData(ApplicationData application, CancellationToken cancellationToken)
    {
        await _applicationCacheService
            .AddOrUpdateData(_applicationDataMapper.Map(application), cancellationToken);
    }

    private async Task UpdateApplicationHistory(CancellationToken cancellationToken)
    {
        // Hands the history service every identifier currently in Applications together with
        // Environment.
        await _applicationHistoryService.RemoveFromHistoryIfNotFound([.. Applications.Select(a => a.Identifier)],
            Environment, cancellationToken);
    }

    private ApplicationData MapFromModesApplicationData(Modes.ApplicationData application, bool isCloudData)
    {
        // Exactly one of CloudData and LocalData is set, depending on isCloudData, and only cloud
        // entries keep their Id.
        return new ApplicationData()
        {
            Id = isCloudData ? application.Id : null,
            CreatedByIdentifier = application.CreatedByIdentifier,
            CreatedByFirstName = application.CreatedByFirstName,
            CreatedByLastName = application.CreatedByLastName,
            CreatedByOrganization = application.CreatedByOrganization,
            Description = application.Description,
            Identifier = application.Identifier,
            Locales = application.Locales,
            Name = application.Name,
            Tags = application.Tags,
            CloudData = isCloudData ? _applicationDataMapper.Map(application) : null,
            LocalData = !isCloudData ? _applicationDataMapper.Map(application) : null
        };
    }
}
