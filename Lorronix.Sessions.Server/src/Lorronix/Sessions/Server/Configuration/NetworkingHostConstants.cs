/*
 * Holds the networking host name constant, whose value equals its own identifier.
 */
namespace Lorronix.Sessions.Server.Configuration
{
    public static class NetworkingHostConstants
    {
        public const string SignalR = nameof(SignalR);
    }
}
