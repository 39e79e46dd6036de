using System.Text;
using Lorronix.Applications.Server.Communication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace Lorronix.Player.Server.Communication;

/// <summary>
/// The launched applications' hub: they join the "Unity" group that the server messages go to, and send their
/// messages through "Query".
/// </summary>
[Authorize]
public sealed class LorronixHub(IClientConnectionHandler clientConnectionHandler, IMessageDefinitionProcessor messageDefinitionProcessor,
    ILogger<LorronixHub> logger) : Hub
{
    public override async Task OnConnectedAsync()
    {
        await Groups.AddToGroupAsync(Context.ConnectionId, "Unity");
        // As on "/query", a machine's client connects once.
        if (!await clientConnectionHandler.TryToAddClient(Context.GetHttpContext()!, Context.ConnectionId, logger, Context.ConnectionAborted))
        {
            Context.Abort();
        }
    }

    public override async Task OnDisconnectedAsync(Exception? exception)
        => await clientConnectionHandler.TryToRemoveClient(Context.GetHttpContext()!, Context.ConnectionId, logger, CancellationToken.None);

    public Task Query(string data) => messageDefinitionProcessor.Process(Context.User, Encoding.UTF8.GetBytes(data));
}
