using Networking.Messages;

namespace Networking.Server.Abstractions.Serialization;

/// <summary>
/// Serialization provider for messages that will be transported at the server.
/// </summary>
public interface IServerMessageSerializationProvider
{
    /// <summary>
    /// Reads Message from its serialized representation.
    /// </summary>
    /// <param name="data">Serialized message.</param>
    /// <returns>Message</returns>
    Message ReadMessage(byte[] data);
}
