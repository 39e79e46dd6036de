/*
 * Declares asynchronous reading of application metadata, either from a file path or from a file
 * name with an open stream, wrapped in a result.
 */
using FluentResults;
using Lorronix.Metadata.Applications;

namespace Lorronix.Content.Applications.Services;

public interface IApplicationMetadataProvider
{
    public Task<Result<ApplicationMetadata>> ReadApplicationMetadata(string applicationFilePath, CancellationToken cancellationToken);

    public Task<Result<ApplicationMetadata>> ReadApplicationMetadata(string applicationFileName, Stream applicationFileStream, CancellationToken cancellationToken);
}
