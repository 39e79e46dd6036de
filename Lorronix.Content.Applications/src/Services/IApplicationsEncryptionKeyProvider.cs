/*
 * Declares asynchronous lookup of application encryption data, chosen either by numeric
 * application IDs or by string identifiers, wrapped in a result.
 */
using FluentResults;

namespace Lorronix.Content.Applications.Services;

public interface IApplicationsEncryptionKeyProvider
{
    public Task<Result<IEnumerable<ApplicationEncryptionData>>> Get(IEnumerable<int> applicationIds, CancellationToken cancellationToken);
    public Task<Result<IEnumerable<ApplicationEncryptionData>>> Get(IEnumerable<string> identifiers, CancellationToken cancellationToken);
}
