/*
 * Polls a connection-count callback once a second until it reports zero or the retries run out,
 * logging each wait and whether the loop ended by timeout.
 */
using Microsoft.Extensions.Logging;

namespace Lorronix.Applications.Server;

internal sealed class ClientConnectionChecker(ILogger<ClientConnectionChecker> logger) : IClientConnectionChecker
{
    public async Task WaitForClientsToDisconnect(Func<int> connectionCountProvider, int maxRetries, CancellationToken cancellationToken)
    {
        logger.LogDebug("Waiting for clients to disconnect...");
        var retryCount = maxRetries;
        // Runs at most maxRetries + 1 times: with maxRetries 10, retryCount goes from 10 down to
        // -1, about 11 seconds of delay. Cancellation makes Task.Delay throw out of this method.
        while (connectionCountProvider.Invoke() > 0 && retryCount >= 0)
        {
            await Task.Delay(1000, cancellationToken);
            logger.LogDebug("Waiting for clients to disconnect ({RetryCount})", retryCount);
            retryCount--;
        }

        // The warning is logged whenever the counter ends at zero or below.
        if (retryCount <= 0)
        {
            logger.LogWarning("Timeout waiting for client disconnection. Will stop server anyway.");
        }
        else
        {
            logger.LogDebug("Clients gracefully disconnected");
        }
    }
}
