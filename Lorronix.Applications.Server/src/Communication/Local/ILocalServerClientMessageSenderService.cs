using System.Threading;
using System.Threading.Tasks;
using Lorronix.Communication.Messages;

namespace Lorronix.Applications.Server.Communication.Local
{
	/// <summary>
	/// Sends typed Message payloads to clients locally, inside this server.
	/// </summary>
	public interface ILocalServerClientMessageSenderService
	{
		Task Send<T>(T data, CancellationToken cancellationToken) where T : Message;
		/// <summary>
		/// Overload that sends to every connection except the one named by connectionId.
		/// </summary>
		Task Send<T>(string connectionId, T data, CancellationToken cancellationToken) where T : Message;
	}
}
