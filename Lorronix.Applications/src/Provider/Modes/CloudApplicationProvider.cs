/*
 * Fetches the cloud application list through the content service and keeps it as a list of
 * Modes.ApplicationData entries. Update clears the list before fetching, so a failed fetch leaves
 * it empty rather than stale. The per-identifier Update does not fetch anything and returns the
 * entry from the last full Update.
 */
using Lorronix.Content.Applications.Services;

namespace Lorronix.Applications.Provider.Modes;

public class CloudApplicationProvider : IModeApplicationProvider
{
    /// <summary>
    /// Exposes the internal list itself, so a caller enumerating it sees the list being cleared and
    /// refilled by the next Update.
    /// </summary>
    public IEnumerable<ApplicationData> Applications => _applications;

    private readonly IApplicationsProvider _applicationsProvider;

    private readonly List<ApplicationData> _applications = [];

    public CloudApplicationProvider(IApplicationsProvider applicationsProvider)
    {
        _applicationsProvider = applicationsProvider;
    }

    public async Task Update(CancellationToken cancellationToken)
    {
        // Cleared before the request. If the request fails or throws, the list stays empty.
        _applications.Clear();
        FluentResults.Result<IEnumerable<Lorronix.Content.Applications.Services.ApplicationData>> serviceResult =
            await _applicationsProvider.GetAll(cancellationToken);

        // A failed result is not reported, and callers just see no cloud applications.
        if (serviceResult.IsSuccess)
        {
            foreach (Lorronix.Content.Applications.Services.ApplicationData applicationServiceData in serviceResult.Value)
            {
                ApplicationData application = new()
                {
                    Id = applicationServiceData.Id,
                    Identifier = applicationServiceData.Identifier,
                    Name = applicationServiceData.Name,
                    Description = applicationServiceData.Description,
                    ThumbnailUrl = applicationServiceData.ThumbnailUrl,
                    ThumbnailETag = applicationServiceData.ThumbnailETag,
                    Tags = applicationServiceData.Tags,
                    ApplicationVersion = applicationServiceData.ApplicationVersion,
                    Engine = applicationServiceData.Engine,
                    EngineVersion = applicationServiceData.EngineVersion,
                    LorronixVersion = applicationServiceData.LorronixVersion,
                    ETag = applicationServiceData.ETag,
                    Size = applicationServiceData.Size.GetValueOrDefault(),
                    Created = applicationServiceData.Created,
                    Modified = applicationServiceData.Modified,
                    FileExtension = applicationServiceData.FileExtension,
                    CreatedByIdentifier = applicationServiceData.CreatedByIdentifier,
                    CreatedByFirstName = applicationServiceData.CreatedByFirstName,
                    CreatedByLastName = applicationServiceData.CreatedByLastName,
                    CreatedByOrganization = applicationServiceData.CreatedByOrganization,
                    Locales = applicationServiceData.Locales
                };

                _applications.Add(application);
            }
        }
    }

    public Task<ApplicationData?> Update(string identifier, CancellationToken cancellationToken)
    {
        // There is no network call, so the result reflects the last full Update and is null when
        // the identifier was not there.
        return Task.FromResult<ApplicationData?>(Get(identifier));
    }

    public ApplicationData? Get(string identifier)
    {
        // Uses an exact ordinal match and returns the first entry found, or null.
        return Applications.FirstOrDefault(a => a.Identifier.Equals(identifier, StringComparison.Ordinal));
    }
}
