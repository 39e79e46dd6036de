namespace Networking.Messages;

/// <summary>
/// Marker for everything that travels as a message.
/// </summary>
public interface IMessage
{
}
