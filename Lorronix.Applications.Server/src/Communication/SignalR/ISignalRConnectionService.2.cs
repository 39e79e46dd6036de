/*
 * Tracks connection ids; each operation reports its outcome as a bool.
 */
namespace Lorronix.Applications.Server.Communication.SignalR
{
	public interface ISignalRConnectionService
	{
		bool Add(string connectionId);
		bool Contains(string connectionId);
		bool Remove(string connectionId);
	}
}
