/*
 * Passes the bytes of each message a client sends, one at a time or streamed, to the listener
 * under the caller's connection id; the listener ignores ids it does not hold.
 */
using Microsoft.AspNetCore.SignalR;
using Networking.Protocols.SignalR.Shared;

namespace Networking.Protocols.SignalR.Server;

/// <summary>
/// Hands every message a client sends to its network connection.
/// </summary>
public sealed class NetworkingHub(SignalRServerListener listener) : Hub
{
    [HubMethodName(Constants.ServerMethodName)]
    public void Handle(Message message)
    {
        listener.ReceiveMessage(Context.ConnectionId, message.Data);
    }

    [HubMethodName(Constants.ServerStreamMethodName)]
    public async Task HandleStream(IAsyncEnumerable<Message> messages)
    {
        await foreach (var message in messages)
        {
            listener.ReceiveMessage(Context.ConnectionId, message.Data);
        }
    }
}
