/*
 * Lets a message handler report whether it is ready to receive messages.
 */
namespace Networking.Messages
{
    public interface IStateAwareMessageHandler
    {
        bool ReadyToReceive();
    }
}
