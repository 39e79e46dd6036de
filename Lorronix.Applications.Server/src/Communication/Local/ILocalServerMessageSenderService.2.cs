/*
 * Asynchronous send contract for any Message-derived value, with an overload that also takes a
 * connection id.
 */
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Communication.Messages;

namespace Lorronix.Applications.Server.Communication.Local
{
	public interface ILocalServerMessageSenderService
	{
		Task Send<T>(T data, CancellationToken cancellationToken) where T : Message;
		Task Send<T>(string connectionId, T data, CancellationToken cancellationToken) where T : Message;
	}
}
