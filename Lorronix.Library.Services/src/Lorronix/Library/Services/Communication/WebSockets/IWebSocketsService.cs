/*
 * Contract for moving WebSocket data through pipes: Read drains a PipeReader, and Write fills a
 * PipeWriter from the socket.
 */
using System.IO.Pipelines;
using System.Net.WebSockets;

namespace Lorronix.Library.Services.Communication.WebSockets;

public interface IWebSocketsService
{
    Task Read(PipeReader reader, WebSocket webSocket, CancellationToken cancellationToken);
    Task Write(PipeWriter writer, WebSocket webSocket, CancellationToken cancellationToken);
}
