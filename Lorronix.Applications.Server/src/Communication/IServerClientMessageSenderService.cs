/*
 * Service-level send contract with the same arguments and properties, excluding at most one
 * connection id.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Applications.Server.Communication
{
	public interface IServerClientMessageSenderService
	{
		Task Send(object[] args, IDictionary<string, object> properties, CancellationToken cancellationToken);
		Task Send(string excludedConnectionId, object[] args, IDictionary<string, object> properties, CancellationToken cancellationToken);
	}
}
