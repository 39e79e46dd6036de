/*
 * Names the WebSockets endpoint path segment, written without a leading slash.
 */
namespace Lorronix.Applications.Server;

public static class Constants
{
    public const string WebSocketsEndpoint = "query";
}
