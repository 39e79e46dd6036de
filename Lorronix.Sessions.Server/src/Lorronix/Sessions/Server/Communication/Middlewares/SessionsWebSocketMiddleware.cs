/*
 * Handles WebSocket requests on the /query path, matched case-insensitively by PathString, and
 * passes every other request to the next middleware. Each accepted socket gets a new GUID
 * connection id and is registered, then the session handler's Connect runs, then concurrent read
 * and write loops move data through a Pipe until both finish. The finally block completes the
 * pipe, runs Disconnect and unregisters the socket, whether the loops ended normally, were
 * cancelled or failed.
 */
using System.IO.Pipelines;
using Microsoft.AspNetCore.Http;
using Lorronix.Library.Services.Communication.WebSockets;

namespace Lorronix.Sessions.Server.Communication.Middlewares;

public class SessionsWebSocketMiddleware
{
    private const string QueryPath = "/query";
    private readonly RequestDelegate _next;
    private readonly ILogger<SessionsWebSocketMiddleware> _logger;

    public SessionsWebSocketMiddleware(RequestDelegate next, ILogger<SessionsWebSocketMiddleware> logger)
    {
        _next = next;
        _logger = logger;
    }

    public async Task InvokeAsync(HttpContext context, ISessionHandler sessionHandler, IWebSocketsConnectionService webSocketsConnectionService, IWebSocketsService webSocketsService)
    {
        if (!context.Request.Path.Equals(QueryPath))
        {
            await _next.Invoke(context);
            return;
        }

        if (!context.WebSockets.IsWebSocketRequest)
        {
            // A plain HTTP request to /query gets 400 and does not reach later middleware.
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }

        var connectionId = Guid.NewGuid().ToString();
        var pipe = new Pipe();
        var writer = pipe.Writer;
        var reader = pipe.Reader;
        try
        {
            using var webSocket = await context.WebSockets.AcceptWebSocketAsync();

            var connectionData = new ConnectionData(connectionId, context, context.User);

            // The socket is registered under the id before Connect runs, and Connect already sends
            // a validation message to that connection id.
            webSocketsConnectionService.Add(connectionId, webSocket);
                
            await sessionHandler.Connect(connectionData);
            
            var tasks = new[]
            {
                webSocketsService.Read(pipe.Reader, webSocket, context.RequestAborted),
                webSocketsService.Write(pipe.Writer, webSocket, context.RequestAborted),
            };

            await Task.WhenAll(tasks);
        }
        catch (OperationCanceledException)
        {
            // ignore cancelled
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "WebSocket exception");
        }
        finally
        {
            await reader.CompleteAsync();
            await writer.CompleteAsync();

            // Disconnect also runs when accepting the socket or Connect failed; if the connection
            // never reached the map, Disconnect finds no entry and only logs.
            var connectionData = new ConnectionData(connectionId, context, context.User);
            
            await sessionHandler.Disconnect(connectionData);

            webSocketsConnectionService.Remove(connectionId);
        }
    }
}
