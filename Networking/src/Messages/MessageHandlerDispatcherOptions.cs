/*
 * Dispatcher options with a fallback for messages that have no handler; returning true suppresses
 * the error log.
 */
namespace Networking.Messages;

public class MessageHandlerDispatcherOptions
{
    public Func<IServiceProvider, IMessage, bool>? NoMessageHandlerProcessor { get; set; }
}
