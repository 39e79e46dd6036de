namespace Networking.Protocols.SignalR.Shared;

/// <summary>
/// Both sides must use these exact strings. ServerMethodName and ClientMethodName share the value
/// "Handle", so renaming one would stop calls in that direction from matching.
/// </summary>
public static class Constants
{
    /// <summary>
    /// The name of the hub method that the client calls to send messages to the server.
    /// </summary>
    public const string ServerMethodName = "Handle";

    /// <summary>
    /// The name of the hub method that the client calls to stream data to the server.
    /// </summary>
    public const string ServerStreamMethodName = "HandleStream";

    /// <summary>
    /// The name of the hub method on the client that the server calls to deliver a message.
    /// </summary>
    public const string ClientMethodName = "Handle";

    /// <summary>
    /// The URL path segment that maps to the hub endpoint.
    /// </summary>
    public const string HubEndpoint = "server";
}
