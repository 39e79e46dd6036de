namespace Lorronix.Applications.Server.Communication;

/// <summary>
/// Drops the closed socket, then removes its client, which tells the other clients "ClientDisconnected".
/// </summary>
internal sealed class LocalCommunicationConnectionHandler(IClientConnectionHandler clientConnectionHandler, ILogger<LocalCommunicationConnectionHandler> logger)
    : ILocalCommunicationConnectionHandler
{
    public async Task HandleDisconnect(HttpContext httpContext, string connectionId, Func<Task> callback)
    {
        await callback();
        await clientConnectionHandler.TryToRemoveClient(httpContext, connectionId, logger, CancellationToken.None);
    }
}
