/*
 * Declares asynchronous retrieval of all application data, wrapped in a result.
 */
using FluentResults;

namespace Lorronix.Content.Applications.Services;

public interface IApplicationsProvider
{
    Task<Result<IEnumerable<ApplicationData>>> GetAll(CancellationToken cancellationToken);
}
