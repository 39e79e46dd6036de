using Lorronix.Communication.Messages;
using Lorronix.Communication.Serialization;
using Lorronix.Communication.SignalR;

namespace Lorronix.Monitor.Library.Communication;

/// <summary>
/// Sends each message to the server's hub, serialized as <c>{"Type": ..., "Data": ...}</c>.
/// </summary>
internal sealed class MessageSenderService(SignalRConnector connector, ICommunicationSerializer communicationSerializer) : IMessageSenderService
{
    public Task Send<T>(Message<T> message, CancellationToken cancellationToken)
        => connector.Send(communicationSerializer.Serialize(message), cancellationToken);
}
