/*
 * A server connection contract; GetServerAddress provides the base Uri that the update service
 * combines with the updates endpoint.
 */
using Lorronix.Monitor.Library.Communication.Events;

namespace Lorronix.Monitor.Library.Communication;

public interface ICommunicationService
{
    public bool Connected { get; }

    event EventHandler<ConnectionStatusChangedEventArgs> OnConnectionStatusChanged;

    Task<bool> Start(CancellationToken cancellationToken);

    Uri GetServerAddress();

    Task Stop(CancellationToken cancellationToken);

    Task<bool> NotifyLoaded(CancellationToken cancellationToken);
}
