/*
 * Sends messages to clients through every registered IServerClientMessageSender, one after
 * another, but only while the server status is Started. Both overloads are explicit interface
 * implementations, so they are reachable only through IServerClientMessageSenderService; the
 * general senders are handed to the ServerMessageSenderService base.
 */
using Microsoft.Extensions.Logging;
using Lorronix.Library.Services.Communication;

namespace Lorronix.Applications.Server.Communication;

internal sealed class ServerClientMessageSenderService : ServerMessageSenderService, IServerClientMessageSenderService
{
    private readonly ILogger<ServerClientMessageSenderService> _logger;
    private readonly IEnumerable<IServerClientMessageSender> _serverClientMessageSenders;
    private readonly IServerStatus _serverStatus;

    public ServerClientMessageSenderService(ILogger<ServerClientMessageSenderService> logger, IEnumerable<IServerMessageSender> serverMessageSenders, IEnumerable<IServerClientMessageSender> serverClientMessageSenders, IServerStatus serverStatus)
        : base(serverMessageSenders)
    {
        _logger = logger;
        _serverClientMessageSenders = serverClientMessageSenders;
        _serverStatus = serverStatus;
    }

    async Task IServerClientMessageSenderService.Send(object[] args, IDictionary<string, object> properties, CancellationToken cancellationToken)
    {
        await SafeSend(async () =>
        {
            foreach (var serverClientMessageSender in _serverClientMessageSenders)
            {
                await serverClientMessageSender.Send(args, properties, cancellationToken);
            }
        });
    }

    async Task IServerClientMessageSenderService.Send(string excludedConnectionId, object[] args, IDictionary<string, object> properties, CancellationToken cancellationToken)
    {
        await SafeSend(async () =>
        {
            foreach (var serverClientMessageSender in _serverClientMessageSenders)
            {
                // The single id is wrapped in an exclusion list; the SignalR sender turns it into
                // GroupExcept, so every group member except that connection receives the message.
                await serverClientMessageSender.Send([excludedConnectionId], args, properties, cancellationToken);
            }
        });
    }

    internal async Task SafeSend(Func<Task> callback)
    {
        // Status is read once before sending; in any other state the message is dropped with an
        // error log and no exception, so the returned task does not show whether anything was
        // sent.
        if (_serverStatus.Status == ServerStatus.Started)
        {
            await callback();
        }
        else
        {
            _logger.LogError("Message could not be sent, server status: {Status}", _serverStatus.Status);
        }
    }
}
