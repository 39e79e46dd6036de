/*
 * Lets a caller mark a SignalR connection for abort by id, then closes that connection on its next
 * heartbeat. InitConnectionMonitoring must run for a connection before Abort can take effect on
 * it. Abort only adds the id to a shared pending set. The heartbeat callback registered for that
 * connection checks the set, aborts the connection, and then removes and logs the id.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Connections.Features;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

#nullable enable

namespace Lorronix.Library.Services.Communication;

internal sealed class ConnectionAbortService : IConnectionAbortService
{
    private readonly ILogger<ConnectionAbortService> _logger;

    /// <summary>
    /// Ids waiting to be aborted, compared ordinally. An id stays here until its connection's
    /// heartbeat removes it.
    /// </summary>
    private readonly HashSet<string> _abortPendingConnections = new(System.StringComparer.Ordinal);

    private readonly object _abortPendingConnectionsLock = new();

    public ConnectionAbortService(ILogger<ConnectionAbortService> logger) => _logger = logger;

    public void InitConnectionMonitoring(HubCallerContext context)
    {
        var heartbeatFeature = context.Features.Get<IConnectionHeartbeatFeature>();

        // Without a heartbeat feature no callback is registered, so a queued abort for this
        // connection never runs.
        heartbeatFeature?.OnHeartbeat(_ =>
        {
            if (_abortPendingConnections.Contains(context.ConnectionId))
            {
                context.Abort();

                lock (_abortPendingConnectionsLock)
                {
                    _abortPendingConnections.Remove(context.ConnectionId);

                    _logger.LogInformation("Connection aborted: {ConnectionId}",
                        context.ConnectionId);
                }
            }
        }, context.ConnectionId);
    }

    public void Abort(string connectionId)
    {
        // A duplicate id is skipped, so each queued id is logged once.
        if (!_abortPendingConnections.Contains(connectionId))
        {
            lock (_abortPendingConnectionsLock)
            {
                _abortPendingConnections.Add(connectionId);
                _logger.LogInformation("Queuing connection to abort: {ConnectionId}", connectionId);
            }
        }
    }
}
