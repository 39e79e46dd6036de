namespace Networking.Protocols.Grpc.Shared;

/// <summary>
/// Defines common header names used in gRPC requests and responses.
/// </summary>
public static class HeaderNames
{
    /// <summary>
    /// The header name for the client ID.
    /// </summary>
    public const string ClientId = "X-Networking-ClientId";
}
