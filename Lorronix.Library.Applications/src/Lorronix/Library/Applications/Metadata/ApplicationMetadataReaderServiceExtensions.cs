/*
 * Convenience overloads that read the entry named metadata.yml, the same value as
 * Constants.MetadataFileName, from a package path or stream by forwarding to the service's
 * two-argument Read.
 */
using FluentResults;
using Lorronix.Metadata.Applications;

namespace Lorronix.Library.Applications.Metadata;

public static class ApplicationMetadataReaderServiceExtensions
{
    public static Result<ApplicationMetadata> Read(this IApplicationMetadataReaderService applicationMetadataReaderService,  string applicationFilePath)
    {
        return applicationMetadataReaderService.Read(applicationFilePath, "metadata.yml");
    }

    public static Result<ApplicationMetadata> Read(this IApplicationMetadataReaderService applicationMetadataReaderService, Stream stream)
    { 
        return applicationMetadataReaderService.Read(stream, "metadata.yml");
    }
}
