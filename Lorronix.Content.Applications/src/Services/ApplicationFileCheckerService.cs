/*
 * Decides whether incoming application metadata matches an entry already stored. An existing entry
 * matches when its identifier is equal ordinally and its platform is equal, with sub-platforms
 * compared case-insensitively and blanks treated as empty. No match yields a result asking for a
 * new file. One match yields that entry to update, and more than one match is reported as a
 * failure.
 */
using FluentResults;
using Lorronix.Metadata.Applications;

namespace Lorronix.Content.Applications.Services;

internal sealed class ApplicationFileCheckerService : IApplicationFileCheckerService
{
    public Result<ApplicationFileCheckResult> CheckApplicationFile(ApplicationMetadata newApplicationMetadata, IEnumerable<ApplicationMetadata> existingApplicationsMetadata)
    {
        var matchingApplicationsMetadata = ApplicationFileCheckerService.GetMatchingApplicationsMetadata(newApplicationMetadata, existingApplicationsMetadata);
        // Two or more matches leave no single entry to update, so the check fails rather than
        // picking one.
        if (matchingApplicationsMetadata.Count > 1)
        {
            return Result.Fail("More than one existing application metadata matches the update criteria");
        }

        var applicationMetadataToUpdate = matchingApplicationsMetadata.FirstOrDefault();
        // RequiresNewApplicationFile is true exactly when nothing matched, and in that case the
        // metadata to update is null.
        return Result.Ok<ApplicationFileCheckResult>(new ApplicationFileCheckResult(
                applicationMetadataToUpdate is null,
                applicationMetadataToUpdate
                ));
    }

    private static List<ApplicationMetadata> GetMatchingApplicationsMetadata(ApplicationMetadata newApplicationMetadata, IEnumerable<ApplicationMetadata> existingApplicationsMetadata)
    {
        return existingApplicationsMetadata.Where<ApplicationMetadata>((ApplicationMetadata existingApplicationMetadata) => ApplicationFileCheckerService.HasSameIdentifier(existingApplicationMetadata, newApplicationMetadata) && ApplicationFileCheckerService.HasSamePlatformAndSubPlatform(existingApplicationMetadata, newApplicationMetadata)).ToList();
    }

    private static bool HasSameIdentifier(ApplicationMetadata existingApplicationMetadata, ApplicationMetadata newApplicationMetadata)
    {
        return string.Equals(existingApplicationMetadata.Identifier, newApplicationMetadata.Identifier, StringComparison.Ordinal);
    }

    private static bool HasSamePlatformAndSubPlatform(ApplicationMetadata existingApplicationMetadata, ApplicationMetadata newApplicationMetadata)
    {
        if (existingApplicationMetadata.Platform == newApplicationMetadata.Platform)
        {
            // Null, empty and whitespace sub-platforms all become empty before comparing, so null
            // and "  " match each other, and "Abc" matches "abc".
            return string.Equals(string.IsNullOrWhiteSpace(existingApplicationMetadata.SubPlatform) ? string.Empty : existingApplicationMetadata.SubPlatform, string.IsNullOrWhiteSpace(newApplicationMetadata.SubPlatform) ? string.Empty : newApplicationMetadata.SubPlatform, StringComparison.OrdinalIgnoreCase);
        }
        return false;
    }
}
