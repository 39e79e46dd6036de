/*
 * Contract for building a named SignalR hub connection to a URI.
 */
using Microsoft.AspNetCore.SignalR.Client;

namespace Lorronix.Communication.Protocols.SignalR;

public interface IHubConnectionFactory
{
    public HubConnection Create(string name, Uri uri);
}
