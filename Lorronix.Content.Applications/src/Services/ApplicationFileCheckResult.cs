/*
 * Immutable outcome of an application file check: whether a new file is needed, and otherwise the
 * existing metadata entry to update.
 */
using Lorronix.Metadata.Applications;

namespace Lorronix.Content.Applications.Services;

public sealed class ApplicationFileCheckResult
{
    public bool RequiresNewApplicationFile { get; }

    public ApplicationMetadata ApplicationMetadataToUpdate { get; }

    public ApplicationFileCheckResult(bool requiresNewApplicationFile, ApplicationMetadata applicationMetadataToUpdate)
    {
        this.RequiresNewApplicationFile = requiresNewApplicationFile;
        this.ApplicationMetadataToUpdate = applicationMetadataToUpdate;
    }
}
