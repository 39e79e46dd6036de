/*
 * Contract for a set of connection ids with add, lookup and remove.
 */
namespace Lorronix.Applications.Server.Communication.SignalR;

public interface ISignalRConnectionService
{
    bool Add(string connectionId);

    bool Contains(string connectionId);

    bool Remove(string connectionId);
}
