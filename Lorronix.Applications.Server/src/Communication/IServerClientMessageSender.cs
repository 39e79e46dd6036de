/*
 * Contract for asynchronously sending an argument array, with a property dictionary, to client
 * connections.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Applications.Server.Communication
{
	public interface IServerClientMessageSender
	{
		Task Send(object[] args, IDictionary<string, object> properties, CancellationToken cancellationToken);
		/// <summary>
		/// Takes a collection of connection ids to leave out, where the service interface takes
		/// one.
		/// </summary>
		Task Send(IEnumerable<string> excludedConnectionIds, object[] args, IDictionary<string, object> properties, CancellationToken cancellationToken);
	}
}
