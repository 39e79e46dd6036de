using FluentResults;
using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Library.Sessions.Clients;

/// <summary>
/// A client that manages the notifications from the session hub.
/// </summary>
public interface ISessionNotificationClient
{
	/// <summary>
	/// True if the client is connected to a session.
	/// </summary>
	bool IsConnected { get; }

	/// <summary>
	/// Connects to a session.
	/// </summary>
	/// <param name="sessionId">The identifier of the session.</param>
	/// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
	/// <returns>The result of the process.</returns>
	Task<ResultBase> Connect(string sessionId, CancellationToken cancellationToken);

	/// <summary>
	/// Disconnects from a session.
	/// </summary>
	/// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
	/// <returns>The result of the process.</returns>
	Task<ResultBase> Disconnect(CancellationToken cancellationToken);

	/// <summary>
	/// Closes a session.
	/// </summary>
	/// <param name="sessionId">The identifier of the session.</param>
	/// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
	/// <returns>The result of the process.</returns>
	Task<ResultBase> CloseSession(string sessionId, CancellationToken cancellationToken);
}
