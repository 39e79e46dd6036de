/*
 * Admits a hub connection only if its HTTP request has a non-empty client id header, aborting it
 * otherwise, and adds it to the listener after the rest of the connect pipeline; on disconnect it
 * removes it before passing on.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Networking.Protocols.SignalR.Shared;

namespace Networking.Protocols.SignalR.Server;

/// <summary>
/// Joins each hub connection that names its client to the listener, and removes it when it ends.
/// </summary>
public sealed class NetworkingHubFilter(SignalRServerListener listener, ILogger<NetworkingHubFilter> logger) : IHubFilter
{
    public async Task OnConnectedAsync(HubLifetimeContext context, Func<HubLifetimeContext, Task> next)
    {
        var clientId = context.Context.GetHttpContext()?.Request.Headers[HeaderNames.ClientId].ToString();
        if (string.IsNullOrEmpty(clientId))
        {
            logger.LogError("No {HeaderName} header found: {ConnectionId}", HeaderNames.ClientId, context.Context.ConnectionId);
            context.Context.Abort();
            return;
        }

        await next(context);
        // Runs only after next completes without throwing, so a connection whose connect handling
        // fails is never added.
        listener.AddConnection(context.Context);
    }

    public Task OnDisconnectedAsync(HubLifetimeContext context, Exception? exception, Func<HubLifetimeContext, Exception?, Task> next)
    {
        listener.RemoveConnection(context.Context.ConnectionId);
        return next(context, exception);
    }
}
