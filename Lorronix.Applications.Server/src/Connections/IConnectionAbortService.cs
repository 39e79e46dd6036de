/*
 * Starts monitoring a SignalR caller's connection and aborts connections by id.
 */
using Microsoft.AspNetCore.SignalR;

namespace Lorronix.Applications.Server.Connections
{
	public interface IConnectionAbortService
	{
		void InitConnectionMonitoring(HubCallerContext context);
		void Abort(string connectionId);
	}
}
