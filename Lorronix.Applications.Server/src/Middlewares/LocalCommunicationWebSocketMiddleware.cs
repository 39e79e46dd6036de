/*
 * Serves WebSocket clients on the /query path and passes every other request down the pipeline. An
 * accepted socket gets a new GUID connection ID and is registered with the connection service.
 * Once the client handler accepts it, concurrent read and write loops that share one pipe service
 * it. Whatever the outcome, the finally block completes both pipe ends and runs the disconnect
 * handler with a callback that unregisters the socket. Subclasses decide how unexpected exceptions
 * are reported.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Pipelines;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.StaticAssets;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;
using Lorronix.Applications.Server.Communication;
using Lorronix.Library.Services.Communication.WebSockets;

namespace Lorronix.Applications.Server.Middlewares;

public abstract class LocalCommunicationWebSocketMiddleware
{
    private const string QueryPath = "/query";

    private readonly RequestDelegate _next;
    private readonly IClientConnectionHandler _clientConnectionHandler;
    private readonly ILogger<LocalCommunicationWebSocketMiddleware> _logger;

    protected LocalCommunicationWebSocketMiddleware(
        RequestDelegate next,
        IClientConnectionHandler clientConnectionHandler,
        ILogger<LocalCommunicationWebSocketMiddleware> logger)
    {
        _next = next;
        _clientConnectionHandler = clientConnectionHandler;
        _logger = logger;
    }

    public async Task InvokeAsync(
        HttpContext context,
        ILocalCommunicationConnectionHandler localCommunicationConnectionHandler,
        IWebSocketsConnectionService webSocketsConnectionService,
        IWebSocketsService webSocketsService)
    {
        if (context.Request.Path != QueryPath)
        {
            await _next(context);
            return;
        }

        // A plain HTTP request to /query gets 400 and no further processing.
        if (!context.WebSockets.IsWebSocketRequest)
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;

            return;
        }

        string connectionId = Guid.NewGuid().ToString();

        Pipe pipe = new Pipe();
        PipeWriter writer = pipe.Writer;
        PipeReader reader = pipe.Reader;
        try
        {
            using (System.Net.WebSockets.WebSocket webSocket = await context.WebSockets.AcceptWebSocketAsync())
            {
                // The socket is registered before the client handler is asked, and the finally
                // block removes it even when the handler declines or throws.
                webSocketsConnectionService.Add(connectionId, webSocket);

                // When the handler returns false, the using block simply disposes the socket
                // without any reading or writing.
                if (await _clientConnectionHandler.TryToAddClient(context, connectionId, _logger, context.RequestAborted) == true)
                {
                    Task[] communicationTasks =
                    [
                        webSocketsService.Read(pipe.Reader, webSocket, context.RequestAborted),
                        webSocketsService.Write(pipe.Writer, webSocket, context.RequestAborted)
                    ];

                    // Wait until both tasks are finished
                    await Task.WhenAll(communicationTasks);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Cancellation through RequestAborted is swallowed by the empty catch above; any other
            // failure goes to the subclass.
            HandleException(context, ex);
        }
        finally
        {
            await reader.CompleteAsync();
            await writer.CompleteAsync();

            await localCommunicationConnectionHandler.HandleDisconnect(
                context, connectionId, async () =>
                {
                    webSocketsConnectionService.Remove(connectionId);
                });
        }
    }

    protected abstract void HandleException(HttpContext context, Exception e);
}
