/*
 * Contract for tracking clients by host and client id against their connection id and address,
 * with add and remove calls that report success and an event raised on each change.
 */
using System.Net;
using Lorronix.Applications.Server.Communication.Events;

namespace Lorronix.Applications.Server.Communication;

public interface IClientConnectionHandler
{
    event EventHandler<ConnectionChangedEventArgs> OnConnectionChanged;

    bool Contains(string host, string clientId);

    string GetConnectionId(string host, string clientId);

    Task<bool> TryToAddClient(string host, string clientId, string connectionId, IPAddress address, CancellationToken cancellationToken);

    Task<bool> TryToRemoveClient(string host, string clientId, string connectionId, CancellationToken cancellationToken);

    IPAddress ResolveConnectionAddress(string host, string clientId);

    int GetConnectedClients();
}
