/*
 * Holds the header names for the client and session identifiers.
 */
namespace Networking.Protocols.SignalR.Shared;

public static class HeaderNames
{
    public const string ClientId = "X-Networking-ClientId";
    public const string SessionId = "X-Networking-SessionId";
}
