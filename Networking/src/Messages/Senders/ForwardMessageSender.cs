/*
 * Forwards a message through the server to other clients and awaits a ForwardMessageResponse. The
 * public variants differ only in how they set the message's target and excluded client lists. The
 * shared protected Forward then registers callbacks, validates and sends. The variant without ids
 * keeps whatever lists the message already holds. The targeted variant clears exclusions, and the
 * except variant clears targets.
 */
using System.Linq;
using System.Text;
using Networking.Connection;
using Networking.Serialization;

namespace Networking.Messages.Senders;

public class ForwardMessageSender : BaseMessageSender, IForwardMessageSender
{
    public ForwardMessageSender(ICurrentConnectionProvider currentConnectionProvider,
        IMessageProcessor messageProcessor, IMessageSerializationProvider messageSerializationProvider) : base(
        currentConnectionProvider, messageProcessor, messageSerializationProvider)
    {
    }

    public async Task<ForwardMessageResponse> Forward<TMessage>(TMessage message) where TMessage : Message
    {
        // The no-op configure action leaves the message's target and excluded lists as they are.
        return await Forward(message, _ => { });
    }

    public async Task<ForwardMessageResponse> Forward<TMessage>(TMessage message,
        IEnumerable<string> targetClientIds) where TMessage : Message
    {
        return await Forward(message, msg =>
        {
            msg.SetTargetClientIds(targetClientIds);
            msg.SetExcludedClientIds([]);
        });
    }

    public async Task<ForwardMessageResponse> ForwardExcept<TMessage>(TMessage message,
        IEnumerable<string> excludedClientIds) where TMessage : Message
    {
        return await Forward(message, msg =>
        {
            msg.SetTargetClientIds([]);
            msg.SetExcludedClientIds(excludedClientIds);
        });
    }

    protected virtual async Task<ForwardMessageResponse> Forward<TMessage>(TMessage message,
        Action<TMessage> configureMessage)
        where TMessage : Message
    {
        var tcs = new TaskCompletionSource<ForwardMessageResponse>();
        SetCallbacks(tcs);
        // Configuration runs before validation and sending, so both see the final client lists.
        configureMessage(message);

        // An invalid BehaviourId means it was never set. The message is rejected before sending, and
        // the error lists the metadata.
        if (message is BehaviourMessage behaviourMessage && behaviourMessage.GetBehaviourId() == BehaviourMessage.InvalidBehaviourId)
        {
            var sb = new StringBuilder();
            foreach (var (key, value) in behaviourMessage.Metadata)
            {
                // Each metadata pair is appended as key = value followed by a semicolon. For
                // example, a key 3 with value x gives 3 = x; .
                sb.Append(key.UntypedValue!).Append(" = ").Append(value.UntypedValue!).Append("; ");
            }
            
            throw new InvalidOperationException($"No BehaviourId value set. {sb}. Message = {behaviourMessage}");
        }

        SendMessage(message);

        return await tcs.Task;
    }
}
