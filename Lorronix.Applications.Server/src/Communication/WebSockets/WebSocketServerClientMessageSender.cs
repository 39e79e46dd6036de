/*
 * Implements the client-facing send contract on top of the base WebSocket sender. One overload
 * forwards straight to the base send; the other serialises once and writes the bytes to each open
 * socket the connection service returns for the given ids.
 */
using System.Net.WebSockets;
using Lorronix.Library.Serialization;
using Lorronix.Library.Services.Communication.WebSockets;

namespace Lorronix.Applications.Server.Communication.WebSockets;

internal sealed class WebSocketServerClientMessageSender : WebSocketServerMessageSender, IServerClientMessageSender
{
    public WebSocketServerClientMessageSender(ISerializationService serializationService, IWebSocketsConnectionService webSocketsConnectionService)
        : base(serializationService, webSocketsConnectionService)
    {
    }

    async Task IServerClientMessageSender.Send(object[] args, IDictionary<string, object> properties, CancellationToken cancellationToken)
    {
        await base.Send(args, properties, cancellationToken);
    }

    /// <summary>
    /// The serialised payload is built once and reused for every socket returned for the excluded
    /// ids.
    /// </summary>
    async Task IServerClientMessageSender.Send(IEnumerable<string> excludedConnectionIds, object[] args, IDictionary<string, object> properties, CancellationToken cancellationToken)
    {
        // Only args are serialised here; the properties argument is not used by this overload.
        var dataAsArray = await base.GetDataAsArray(args, cancellationToken);

        // Sockets in any state other than Open are skipped, so closing or closed connections are
        // never written to.
        foreach (var webSocket in _webSocketsConnectionService.Get(excludedConnectionIds).Where(webSocket => webSocket.State == WebSocketState.Open))
        {
            // Each send is awaited in turn, so one socket's write finishes before the next begins.
            await Send(webSocket, dataAsArray, cancellationToken);
        }
    }
}
