namespace Lorronix.Communication.Messages;

/// <summary>Sends messages to the server.</summary>
public interface IMessageSenderService
{
    Task Send<T>(Message<T> message, CancellationToken cancellationToken);
}
