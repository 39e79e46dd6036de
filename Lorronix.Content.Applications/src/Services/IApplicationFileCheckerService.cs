/*
 * Declares a check of new application metadata against existing applications' metadata, returning
 * a result or failure.
 */
using FluentResults;
using Lorronix.Metadata.Applications;

namespace Lorronix.Content.Applications.Services;

public interface IApplicationFileCheckerService
{
    Result<ApplicationFileCheckResult> CheckApplicationFile(ApplicationMetadata newApplicationMetadata, IEnumerable<ApplicationMetadata> existingApplicationsMetadata);
}
