/*
 * Contract for one delivery channel that broadcasts an argument array or sends it to one
 * connection.
 */
namespace Lorronix.Library.Services.Communication;

public interface IServerMessageSender
{
    Task Send(object[] args, IDictionary<string, object?> properties, CancellationToken cancellationToken);
    Task Send(string connectionId, object[] args, IDictionary<string, object?> properties, CancellationToken cancellationToken);
}
