/*
 * Registers a middleware type derived from LocalCommunicationWebSocketMiddleware; its position
 * among the other Use calls decides when it runs.
 */
using Lorronix.Applications.Server.Middlewares;

namespace Microsoft.AspNetCore.Builder;

public static class ApplicationBuilderExtensions
{
    public static void UseLocalCommunicationsWebSockets<TMiddleware>(this IApplicationBuilder applicationBuilder)
        where TMiddleware : LocalCommunicationWebSocketMiddleware
        => applicationBuilder.UseMiddleware<TMiddleware>();
}
