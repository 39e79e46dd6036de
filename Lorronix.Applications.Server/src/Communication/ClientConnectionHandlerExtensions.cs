/*
 * Adapts the connection handler to HTTP requests: host and client id are read from the request's
 * user through GetMachineName and GetClientId, and each call logs what it is about to do before
 * delegating to the string-based handler methods. Only the add path passes an IP address, because
 * removal matches entries by host and id alone.
 */
using Microsoft.Extensions.Logging;
using Lorronix.Communication.Constants;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using static Lorronix.Library.Services.Constants;

namespace Lorronix.Applications.Server.Communication;

public static class ClientConnectionHandlerExtensions
{
    public static bool Contains(this IClientConnectionHandler clientConnectionHandler, HttpContext httpContext)
    {
        // The null-conditional access passes null to the handler when the request has no user.
        var machineName = httpContext.User?.GetMachineName();
        var clientId = httpContext.User?.GetClientId();

        return clientConnectionHandler.Contains(machineName, clientId);
    }

    public static async Task<bool> TryToAddClient(this IClientConnectionHandler clientConnectionHandler, HttpContext httpContext, string connectionId, ILogger logger, CancellationToken cancellationToken)
    {
        var machineName = httpContext.User?.GetMachineName();
        var clientId = httpContext.User?.GetClientId();
        var ipAddress = httpContext.GetIpAddress();
        // Locale and version headers feed only the debug log and are never passed to the handler;
        // a missing header yields an empty string.
        var locale = httpContext.Request.Headers.AcceptLanguage.ToString();
        var version = httpContext.Request.Headers["X-Lorronix-Version"].ToString();

        logger.LogDebug("Trying to add client: [MachineName = {MachineName}] [ClientId = {ClientId}] [Locale = {Locale}] [Version = {Version}]", machineName, clientId, locale, version);

        return await clientConnectionHandler.TryToAddClient(machineName, clientId, connectionId, ipAddress, cancellationToken);
    }

    public static async Task<bool> TryToRemoveClient(this IClientConnectionHandler clientConnectionHandler, HttpContext httpContext, string connectionId, ILogger logger, CancellationToken cancellationToken)
    {
        var machineName = httpContext.User?.GetMachineName();
        var clientId = httpContext.User?.GetClientId();
        var locale = httpContext.Request.Headers.AcceptLanguage.ToString();
        var version = httpContext.Request.Headers["X-Lorronix-Version"].ToString();

        logger.LogDebug("Trying to remove client: [MachineName = {MachineName}] [ClientId = {ClientId}] [Locale = {Locale}] [Version = {Version}]", machineName, clientId, locale, version);

        return await clientConnectionHandler.TryToRemoveClient(machineName, clientId, connectionId, cancellationToken);
    }
}
