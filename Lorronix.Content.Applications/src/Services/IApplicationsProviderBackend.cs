/*
 * Declares one application data source that reports whether it is enabled and returns all
 * applications.
 */
using FluentResults;

namespace Lorronix.Content.Applications.Services;

public interface IApplicationsProviderBackend
{
    public bool Enabled { get; }

    Task<Result<IEnumerable<ApplicationData>>> GetAll(CancellationToken cancellationToken);
}
