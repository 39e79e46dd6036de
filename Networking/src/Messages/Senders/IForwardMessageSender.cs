/*
 * Forwards a message either without a client list, to listed client ids, or to everyone except
 * listed ids. Each overload returns an awaitable ForwardMessageResponse.
 */
using Networking.Serialization;

namespace Networking.Messages.Senders
{
    public interface IForwardMessageSender
    {
        Task<ForwardMessageResponse> Forward<TMessage>(TMessage message) where TMessage : Message;
        Task<ForwardMessageResponse> Forward<TMessage>(TMessage message, IEnumerable<string> targetClientIds) where TMessage : Message;
        Task<ForwardMessageResponse> ForwardExcept<TMessage>(TMessage message, IEnumerable<string> excludedClientIds) where TMessage : Message;
    }
}
