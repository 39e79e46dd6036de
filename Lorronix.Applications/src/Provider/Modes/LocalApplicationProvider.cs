/*
 * Builds application entries from metadata on disk, overlays any cached display data, then reads
 * the size, timestamps, extension and ETag from each application file. The full Update refreshes
 * the file service's map and rebuilds the list with new objects. The per-identifier Update reuses
 * the existing object, so references held elsewhere see the new values. When a cache entry exists,
 * its fields replace the metadata-derived ones, null values included.
 */
using Lorronix.Applications.Cache;
using Lorronix.Library.Content.ETag;
using Lorronix.Library.File.Applications.Files;

namespace Lorronix.Applications.Provider.Modes;

public class LocalApplicationProvider : IModeApplicationProvider
{
    public IEnumerable<ApplicationData> Applications => _applications;

    private readonly IApplicationCacheService _applicationCacheService;
    private readonly IApplicationsFileService _applicationsFileService;
    private readonly IETagService _etagService;
    private readonly System.IO.Abstractions.IFileSystem _fileSystem;

    private readonly List<ApplicationData> _applications = [];

    public LocalApplicationProvider(IApplicationCacheService applicationCacheService,
        IApplicationsFileService applicationsFileService, IETagService etagService,
        System.IO.Abstractions.IFileSystem fileSystem)
    {
        _applicationCacheService = applicationCacheService;
        _applicationsFileService = applicationsFileService;
        _etagService = etagService;
        _fileSystem = fileSystem;
    }

    public async Task Update(CancellationToken cancellationToken)
    {
        // Refreshes the file service's map before any metadata is read from it.
        await _applicationsFileService.UpdateMap(cancellationToken);

        // Cleared only after UpdateMap returns, so an exception there leaves the previous list in
        // place.
        _applications.Clear();

        IEnumerable<Metadata.Applications.ApplicationMetadata> applicationMetadataEntries =
            _applicationsFileService.GetAllMetadata();

        foreach (Metadata.Applications.ApplicationMetadata metadata in applicationMetadataEntries)
        {
            // Passing null forces a new object for every entry, so the full Update never reuses
            // earlier instances.
            ApplicationData applicationData = await CreateOrUpdateApplicationData(null, metadata, cancellationToken);
            _applications.Add(applicationData);
        }
    }

    public async Task<ApplicationData?> Update(string identifier, CancellationToken cancellationToken)
    {
        // Unlike the full Update, this does not call UpdateMap first.
        Metadata.Applications.ApplicationMetadata? metadata = _applicationsFileService.GetAllMetadata()
            .FirstOrDefault(m => m.Identifier.Equals(identifier, StringComparison.Ordinal));
        ApplicationData? applicationData = Applications
            .FirstOrDefault(a => a.Identifier.Equals(identifier, StringComparison.Ordinal));

        // When the metadata is gone, the entry is dropped and null is returned, which
        // HybridApplicationProvider takes to mean the local part was removed.
        if (metadata is null)
        {
            if (applicationData is not null)
            {
                _applications.Remove(applicationData);
            }

            return null;
        }

        // A newly created entry is added to _applications before it is returned.
        ApplicationData updatedData = await CreateOrUpdateApplicationData(applicationData, metadata, cancellationToken);

        if (applicationData is null)
        {
            _applications.Add(updatedData);
        }

        return updatedData;
    }

    private async Task<ApplicationData> CreateOrUpdateApplicationData(ApplicationData? applicationData,
        Metadata.Applications.ApplicationMetadata applicationMetadata, CancellationToken cancellationToken)
    {
        if (applicationData is null)
        {
            // Local entries have no Id, and the thumbnail URL is not set from disk.
            applicationData = new ApplicationData()
            {
                Id = null,
                Identifier = applicationMetadata.Identifier,
                ThumbnailUrl = null
            };
        }

        // The order is metadata, then cache overlay, then file data. The cache therefore wins over
        // the metadata name, and the file step can use LorronixVersion.
        MapFromMetadata(applicationMetadata, applicationData);

        ApplicationCacheData? cacheData = _applicationCacheService.GetData(applicationData.Identifier);

        if (cacheData is not null)
        {
            // Every cached field overwrites the current value, even when the cached value is null.
            MapFromCacheData(cacheData, applicationData);
        }

        await ResolveApplicationFileData(applicationData, cancellationToken);

        return applicationData;
    }

    private async Task ResolveApplicationFileData(ApplicationData applicationData, CancellationToken cancellationToken)
    {
        // The path depends on LorronixVersion, so this must run after MapFromMetadata.
        string applicationFilePath = _applicationsFileService.GetFilePath(applicationData.Identifier,
            applicationData.LorronixVersion, false);

        // Size, timestamps and extension all come from the application file, not from metadata.
        applicationData.Size = _fileSystem.FileInfo.New(applicationFilePath).Length;
        applicationData.Created = _fileSystem.File.GetCreationTimeUtc(applicationFilePath);
        applicationData.Modified = _fileSystem.File.GetLastWriteTimeUtc(applicationFilePath);
        applicationData.FileExtension = _fileSystem.Path.GetExtension(applicationFilePath);

        FluentResults.Result<string> eTagResult = await _etagService.Read(applicationFilePath, cancellationToken);

        // On failure, ETag keeps its earlier value, which is null for a new entry, and
        // HybridApplicationProvider's full update then leaves that entry out.
        if (eTagResult.IsSuccess)
        {
            applicationData.ETag = eTagResult.Value;
        }
    }

    public ApplicationData? Get(string identifier)
    {
        // Uses an exact ordinal match and returns the first entry found, or null.
        return _applications.FirstOrDefault(a => a.Identifier.Equals(identifier, StringComparison.Ordinal));
    }

    private static void MapFromMetadata(Metadata.Applications.ApplicationMetadata applicationMetadata,
        ApplicationData applicationData)
    {
        // Replaces any previous names with a new ordinal dictionary holding only the metadata
        // name, stored under the invariant culture's name.
        applicationData.Name = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            { System.Globalization.CultureInfo.InvariantCulture.Name, applicationMetadata.Name }
        };
        applicationData.ApplicationVersion = applicationMetadata.ApplicationVersion;
        applicationData.Engine = applicationMetadata.Engine;
        applicationData.EngineVersion = applicationMetadata.EngineVersion;
        applicationData.LorronixVersion = applicationMetadata.LorronixVersion;
    }

    private static void MapFromCacheData(ApplicationCacheData cacheData, ApplicationData applicationData)
    {
        // Replaces the whole name dictionary, including the metadata name set just before.
        applicationData.Name = cacheData.Name;
        applicationData.Description = cacheData.Description;
        applicationData.Tags = cacheData.Tags;
        applicationData.CreatedByIdentifier = cacheData.CreatedByIdentifier;
        applicationData.CreatedByFirstName = cacheData.CreatedByFirstName;
        applicationData.CreatedByLastName = cacheData.CreatedByLastName;
        applicationData.CreatedByOrganization = cacheData.CreatedByOrganization;
        applicationData.Locales = cacheData.Locales;
    }
}
