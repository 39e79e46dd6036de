/*
 * Same two send operations as one delivery channel; ServerMessageSenderService implements them by
 * fanning out to every channel.
 */
namespace Lorronix.Library.Services.Communication;

public interface IServerMessageSenderService
{
    Task Send(object[] args, IDictionary<string, object?> properties, CancellationToken cancellationToken);
    Task Send(string connectionId, object[] args, IDictionary<string, object?> properties, CancellationToken cancellationToken);
}
