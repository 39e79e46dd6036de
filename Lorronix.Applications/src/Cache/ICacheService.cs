/*
 * Prepares the cache asynchronously through a single Initialize call that accepts a cancellation
 * token.
 */
namespace Lorronix.Applications.Cache;

public interface ICacheService
{
    Task Initialize(CancellationToken cancellationToken);
}
