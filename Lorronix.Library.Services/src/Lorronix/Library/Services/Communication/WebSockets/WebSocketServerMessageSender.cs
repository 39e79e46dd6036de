/*
 * Sends messages over raw WebSockets by serializing the argument array to JSON bytes and writing
 * them as one complete text frame. Connections are looked up in IWebSocketsConnectionService.
 * Broadcasts go to each registered socket sequentially, while a targeted send goes only to a
 * registered id.
 */
using System.Net.WebSockets;
using Lorronix.Library.Serialization;

namespace Lorronix.Library.Services.Communication.WebSockets;

public class WebSocketServerMessageSender : IServerMessageSender
{
    protected readonly IWebSocketsConnectionService _webSocketsConnectionService;
    private readonly ISerializer _serializer;

    public WebSocketServerMessageSender(ISerializationService serializationService, IWebSocketsConnectionService webSocketsConnectionService)
    {
        _webSocketsConnectionService = webSocketsConnectionService;

        // The JSON serializer is fetched once here and reused for every send.
        _serializer = serializationService.GetJsonSerializer();
    }

    /// <summary>
    /// Serializes once and sends the same bytes to every open socket in order; a socket that
    /// closed but is still registered is skipped.
    /// </summary>
    public async Task Send(object[] args, IDictionary<string, object?> properties, CancellationToken cancellationToken)
    {
        var dataAsArray = await GetDataAsArray(args, cancellationToken);

        foreach (var webSocket in _webSocketsConnectionService.Get().Where(webSocket => webSocket.State == WebSocketState.Open))
        {
            await Send(webSocket, dataAsArray, cancellationToken);
        }
    }

    public async Task Send(string connectionId, object[] args, IDictionary<string, object?> properties, CancellationToken cancellationToken)
    {
        // Serialization happens before the registry check, so an unknown id still costs a
        // serialization but sends nothing and raises no error.
        var dataAsArray = await GetDataAsArray(args, cancellationToken);

        if (_webSocketsConnectionService.Contains(connectionId))
        {
            await Send(_webSocketsConnectionService.Get(connectionId), dataAsArray, cancellationToken);
        }
    }

    /// <summary>
    /// Serializes the args array as a whole, not element by element; the stream's bytes are then
    /// copied out with ToArray.
    /// </summary>
    protected async Task<byte[]> GetDataAsArray(object[] args, CancellationToken cancellationToken)
    {
        await using (var stream = new MemoryStream())
        {
            await _serializer.SerializeAsync(stream, args, cancellationToken);

            return stream.ToArray();
        }
    }

    protected static async Task Send(WebSocket webSocket, byte[] data, CancellationToken cancellationToken)
    {
        // Passing endOfMessage as true sends the whole buffer as one complete text message.
        await webSocket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, cancellationToken);
    }
}
