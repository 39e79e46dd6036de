/*
 * Reuses the base local-communication WebSocket middleware and overrides only its exception
 * handling, logging each failure with the HTTP connection id.
 */
using Lorronix.Applications.Server.Communication;
using Lorronix.Applications.Server.Middlewares;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Lorronix.Player.Server.Middlewares;

/// <summary>
/// The player's "/query" WebSocket endpoint for the launched applications.
/// </summary>
internal sealed class PlayerLocalCommunicationWebSocketMiddleware(RequestDelegate next, IClientConnectionHandler clientConnectionHandler,
    ILogger<LocalCommunicationWebSocketMiddleware> logger) : LocalCommunicationWebSocketMiddleware(next, clientConnectionHandler, logger)
{
    /// <summary>
    /// The exception is logged and not rethrown here.
    /// </summary>
    protected override void HandleException(HttpContext context, Exception e)
        => logger.LogError(e, "Local communication failed: [ConnectionId = {ConnectionId}]", context.Connection.Id);
}
