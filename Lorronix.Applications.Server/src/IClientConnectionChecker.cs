/*
 * Contract for waiting until clients disconnect, given a connection count source and a retry
 * limit.
 */
namespace Lorronix.Applications.Server;

public interface IClientConnectionChecker
{
    Task WaitForClientsToDisconnect(Func<int> connectionCountProvider, int maxRetries, CancellationToken cancellationToken);
}
