using System.Collections.Generic;
using Networking.Messages;

namespace Networking.Server.Messages;

/// <summary>
/// Message containing data that is being forwarded to a different client.
/// </summary>
public class ServerForwardMessage : IMessage
{
    /// <summary>
    /// Gets or sets the metadata attached to the forwarded message.
    /// </summary>
    public IDictionary<object, object> Metadata { get; set; }

    /// <summary>
    /// Gets or sets the serialized bytes of the forwarded message.
    /// </summary>
    public byte[] MessageBytes { get; set; }
}
