/*
 * Base for reply messages, carrying a success flag and an error code.
 */
namespace Networking.Messages;

public abstract class MessageResponse : IMessage
{
    public bool Success { get; set; }

    public int ErrorCode { get; set; }
}
