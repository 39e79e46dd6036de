/*
 * Pumps WebSocket traffic through a pipe. Write receives frames from the socket into a PipeWriter.
 * Read drains a PipeReader and hands each chunk to Process, which does nothing by default and can
 * be overridden. When given the two ends of one Pipe, data becomes readable only after Write
 * flushes at a message's final fragment.
 */
using System.Buffers;
using System.IO.Pipelines;
using System.Net.WebSockets;

namespace Lorronix.Library.Services.Communication.WebSockets;

public class WebSocketsService : IWebSocketsService
{
    public async Task Read(PipeReader reader, WebSocket webSocket, CancellationToken cancellationToken)
    {
        while (true)
        {
            var result = await reader.ReadAsync(cancellationToken);
            if (!result.Buffer.IsEmpty)
            {
                await Process(result.Buffer.ToArray());
            }

            // Marks the whole buffer consumed, so the next read waits for newly flushed bytes
            // instead of returning the same data again.
            reader.AdvanceTo(result.Buffer.End);

            if (webSocket.CloseStatus != null)
            {
                break;
            }
        }

        await reader.CompleteAsync();
    }

    public async Task Write(PipeWriter writer, WebSocket webSocket, CancellationToken cancellationToken)
    {
        while (true)
        {
            var memory = writer.GetMemory();
            var result = await webSocket.ReceiveAsync(memory, cancellationToken);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                // Answers the client's close with the same status and description it sent.
                await webSocket.CloseAsync(webSocket.CloseStatus!.Value, webSocket.CloseStatusDescription, cancellationToken);
                break;
            }

            writer.Advance(result.Count);
            if (result.EndOfMessage)
            {
                await writer.FlushAsync(cancellationToken);
            }
        }

        await writer.CompleteAsync();
    }

    protected virtual Task Process(byte[] data)
    {
        return Task.CompletedTask;
    }
}
