/*
 * Declares a forward response whose only addition is an error code enum.
 */
namespace Networking.Messages;

public class ForwardMessageResponse : MessageResponse
{
    public enum ErrorType
    {
        NotInSession = 2,
    }
}
