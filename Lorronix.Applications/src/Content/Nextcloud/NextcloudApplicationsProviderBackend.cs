/*
 * Exposes the Nextcloud archive listing as application data for the applications provider layer,
 * switched on or off by options. GetAll reads the full listing through the provider and keeps the
 * archives. It skips any archive without an identifier and converts each remaining file's metadata
 * into one ApplicationData entry. A listing failure is passed on with its errors.
 */
using FluentResults;
using Microsoft.Extensions.Options;
using System.Globalization;
using Lorronix.Content.Applications.Services;
using Lorronix.Library.Content.WebDav;
using ApplicationMetadata = Lorronix.Metadata.Applications.ApplicationMetadata;

namespace Lorronix.Applications.Content.Nextcloud;

internal sealed class NextcloudApplicationsProviderBackend : IApplicationsProviderBackend
{
    private readonly INextcloudApplicationsProvider _nextcloudApplicationsProvider;
    private readonly NextcloudApplicationsProviderBackendOptions _nextcloudApplicationsProviderBackendOptions;

    /// <summary>
    /// Read once from options at construction, so later option changes are not seen here.
    /// </summary>
    public bool Enabled => _nextcloudApplicationsProviderBackendOptions.Enabled;

    public NextcloudApplicationsProviderBackend(
        INextcloudApplicationsProvider nextcloudApplicationsProvider,
        IOptions<NextcloudApplicationsProviderBackendOptions> nextcloudApplicationsProviderBackendOptionsAccessor)
    {
        _nextcloudApplicationsProvider = nextcloudApplicationsProvider;
        _nextcloudApplicationsProviderBackendOptions = nextcloudApplicationsProviderBackendOptionsAccessor.Value;
    }

    public async Task<Result<IEnumerable<ApplicationData>>> GetAll(CancellationToken cancellationToken)
    {
        var allFilesResult = await _nextcloudApplicationsProvider.GetAllFiles(cancellationToken);
        if (allFilesResult.IsFailed)
        {
            return Result.Fail(allFilesResult.Errors);
        }

        var applicationFiles = _nextcloudApplicationsProvider.GetApplicationFiles(allFilesResult.Value);
        var applications = new List<ApplicationData>();

        foreach (var applicationFile in applicationFiles.Values)
        {
            var identifier = _nextcloudApplicationsProvider.GetIdentifier(applicationFile);

            // A missing or empty identifier drops the file silently rather than failing the whole
            // listing.
            if (string.IsNullOrEmpty(identifier))
            {
                continue;
            }

            // Description, thumbnail, tags and locales stay null, since the requested property set
            // has none of them. The name becomes the single entry keyed by the invariant culture's
            // name, and a missing name is stored as a null value. An engine text that
            // Enum.TryParse cannot read, or a missing one, becomes null. Created and Modified
            // require both dates to be present and parseable. Otherwise .Value throws
            // InvalidOperationException and the whole call ends with that exception.
            var applicationData = new ApplicationData
            {
                Id = _nextcloudApplicationsProvider.GetFileId(applicationFile),
                Identifier = identifier,
                Name = new Dictionary<string, string>(StringComparer.Ordinal) { { CultureInfo.InvariantCulture.Name, _nextcloudApplicationsProvider.GetName(applicationFile)! } },
                Description = null,
                ThumbnailUrl = null,
                Tags = null,
                Locales = null,

                // Content
                ApplicationVersion = _nextcloudApplicationsProvider.GetApplicationVersion(applicationFile),
                Engine = Enum.TryParse(_nextcloudApplicationsProvider.GetEngine(applicationFile), out ApplicationMetadata.EngineType result) ? result : null,
                EngineVersion = _nextcloudApplicationsProvider.GetEngineVersion(applicationFile),
                LorronixVersion = _nextcloudApplicationsProvider.GetLorronixVersion(applicationFile),
                ETag = _nextcloudApplicationsProvider.GetETag(applicationFile),
                Size = _nextcloudApplicationsProvider.GetFileSize(applicationFile),
                Created = _nextcloudApplicationsProvider.GetFileCreationDate(applicationFile)!.Value,
                Modified = _nextcloudApplicationsProvider.GetFileLastModified(applicationFile)!.Value,
                FileExtension = ".zip"
            };

            applications.Add(applicationData);
        }

        // The cast makes Result.Ok produce Result<IEnumerable<ApplicationData>> instead of a
        // result typed as List.
        return Result.Ok((IEnumerable<ApplicationData>) applications);
    }
}
