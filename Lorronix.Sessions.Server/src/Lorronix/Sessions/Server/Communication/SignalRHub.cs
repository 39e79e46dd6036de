/*
 * Connects SignalR hub lifecycle events for authorized callers to the shared session handler. On
 * connect, it builds ConnectionData from the HTTP context and stores it in the connection's Items
 * so that disconnect reuses the same object. It then joins a SignalR group named after the session
 * id before calling Connect, and on disconnect it leaves that group and calls Disconnect.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace Lorronix.Sessions.Server.Communication;

[Authorize]
public sealed class SignalRHub : Hub
{
    private readonly ISessionHandler _sessionHandler;

    public SignalRHub(
        ISessionHandler sessionHandler)
    {
        _sessionHandler = sessionHandler;
    }

    public override async Task OnConnectedAsync()
    {
        await base.OnConnectedAsync();

        var connectionId = Context.ConnectionId;
        var connectionData = new ConnectionData(connectionId, Context.GetHttpContext(), Context.GetHttpContext().User);
        Context.Items[nameof(ConnectionData)] = connectionData;

        // Add Connection to SignalR Group (aka, the Session)
        await Groups.AddToGroupAsync(connectionId, connectionData.SessionId);

        // Continue anyway using ISessionHandler.
        await _sessionHandler.Connect(connectionData);
    }

    public override async Task OnDisconnectedAsync(Exception? exception)
    {
        await base.OnDisconnectedAsync(exception);

        var connectionId = Context.ConnectionId;
        // Reads the object stored by OnConnectedAsync, so the session id used to leave the group
        // is the one that was used to join it.
        var connectionData = (ConnectionData)Context.Items[nameof(ConnectionData)]!;

        // Remove Connection from SignalR Group (aka, the Session)
        await Groups.RemoveFromGroupAsync(connectionId, connectionData.SessionId);

        // Continue anyway using ISessionHandler.
        await _sessionHandler.Disconnect(connectionData);
    }
}
