/*
 * Sends a batch of behaviour registrations in one InitializeBehavioursMessage tagged with a fresh
 * GUID. It awaits the InitializeBehavioursResponse carrying the same id, ignoring replies to other
 * requests.
 */
using Networking.Connection;
using Networking.Serialization;

namespace Networking.Messages.Senders;

internal sealed class SessionObjectBehaviourMessageSender : BaseMessageSender, ISessionObjectBehaviourMessageSender
{
    public SessionObjectBehaviourMessageSender(ICurrentConnectionProvider currentConnectionProvider,
        IMessageProcessor
            messageProcessor, IMessageSerializationProvider messageSerializationProvider) : base(
        currentConnectionProvider, messageProcessor, messageSerializationProvider)
    {
    }

    public async Task<InitializeBehavioursResponse> InitializeBehaviours(
        IEnumerable<ObjectBehaviourRegisterData> registerData)
    {
        // ToArray enumerates the registrations once, before the message is sent.
        var message = new InitializeBehavioursMessage
            { Id = Guid.NewGuid().ToString(), RegisterData = registerData.ToArray() };
        var tcs = new TaskCompletionSource<InitializeBehavioursResponse>();
        SetCallbacks(tcs,
            typedMessage => typedMessage.Id.Equals(message.Id, StringComparison.Ordinal));

        SendMessage(message);

        return await tcs.Task;
    }
}
