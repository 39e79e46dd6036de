/*
 * Lets other code mark a SignalR connection for termination by ID. The actual abort happens later,
 * inside that connection's own heartbeat callback. Abort only records the ID in a shared set.
 * InitConnectionMonitoring registers a per-connection callback that, on each heartbeat, checks the
 * set, aborts the connection and removes its ID. A mark has effect only for connections whose
 * monitoring was started.
 */
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Connections.Features;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace Lorronix.Applications.Server.Connections;

/// <summary>
/// Provides a mechanism for initiating immediate (and asynchronous) termination of specific client connections.
/// Clients are identified by their SignalR connection ID.
/// </summary>
internal sealed class ConnectionAbortService : IConnectionAbortService
{
    private readonly ILogger<ConnectionAbortService> _logger;
    private readonly HashSet<string> _abortPendingConnections = new HashSet<string>(StringComparer.Ordinal);
    private readonly Lock _abortPendingConnectionsLock = new Lock();

    public ConnectionAbortService(ILogger<ConnectionAbortService> logger)
    {
        _logger = logger;
    }

    public void InitConnectionMonitoring(HubCallerContext context)
    {
        // If the connection has no heartbeat feature, no callback is registered and Abort never
        // takes effect for it.
        context.Features.Get<IConnectionHeartbeatFeature>()?.OnHeartbeat(
            _ =>
            {
                if (_abortPendingConnections.Contains(context.ConnectionId))
                {
                    context.Abort();

                    using (_abortPendingConnectionsLock.EnterScope())
                    {
                        // Removing the ID after aborting keeps later heartbeats from aborting
                        // again and stops the set from growing.
                        _abortPendingConnections.Remove(context.ConnectionId);

                        _logger.LogInformation("Connection aborted: {ConnectionId}", context.ConnectionId);
                    }
                }
            }, context.ConnectionId);
    }

    public void Abort(string connectionId)
    {
        // An ID that is already queued is left as it is, so repeated calls add nothing.
        if (!_abortPendingConnections.Contains(connectionId))
        {
            using (_abortPendingConnectionsLock.EnterScope())
            {
                _abortPendingConnections.Add(connectionId);

                _logger.LogInformation("Queuing connection to abort: {ConnectionId}", connectionId);
            }
        }
    }
}
