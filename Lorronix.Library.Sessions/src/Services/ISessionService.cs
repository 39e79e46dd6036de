using FluentResults;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Library.Sessions.Services;

/// <summary>
/// A service that manages the sessions.
/// </summary>
public interface ISessionService
{
	/// <summary>
	/// Gets the current session, null if not exist.
	/// </summary>
	IndexSessionData Session { get; }

	/// <summary>
	/// Current status of the session connection.
	/// </summary>
	bool IsInSession { get; }

	/// <summary>
	/// The number of the current connections of the session.
	/// </summary>
	int? CurrentConnections { get; }

	/// <summary>
	/// The number of the current connections of the organziation.
	/// </summary>
	int? CurrentOrganizationConnections { get; }

	/// <summary>
	/// The maximum number of conections for the organization.
	/// </summary>
	int? MaxOrganizationConnections { get; }

	/// <summary>
	/// True if the user is the owner of the session.
	/// </summary>
	/// <param name="session">The session to check.</param>
	/// <returns>True if the user is the owner of the session.</returns>
	bool IsSessionOwner(IndexSessionData session);

	/// <summary>
	/// Gets a session using its identifier.
	/// </summary>
	/// <param name="sessionId">The session identifier.</param>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>The result containing the session and the status of this process.</returns>
	Task<Result<IndexSessionData>> Get(string sessionId, CancellationToken cancellationToken);

	/// <summary>
	/// Gets all the sessions.
	/// </summary>
	/// <param name="onlyCreatedByCurrentUser">True if only gets the sessions created by the current user.</param>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>The result containing the sessions and the status of this process.</returns>
	Task<Result<IEnumerable<IndexSessionData>>> GetAllSessions(bool onlyCreatedByCurrentUser, CancellationToken cancellationToken);

	/// <summary>
	/// Creates a session.
	/// </summary>
	/// <param name="sessionData">The session data to create.</param>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>The result containing the session identifier and the status of this process.</returns>
	Task<Result<string>> Create(CreateSessionData sessionData, CancellationToken cancellationToken);

	/// <summary>
	/// Deletes a session created by the current user.
	/// </summary>
	/// <param name="sessionId">The session identifier.</param>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>The result of this process.</returns>
	Task<ResultBase> Delete(string sessionId, CancellationToken cancellationToken);

	/// <summary>
	/// Joins the selected session.
	/// </summary>
	/// <param name="session">The session to join.</param>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>The result of joining in the selected session.</returns>
	Task<ResultBase> Join(IndexSessionData session, CancellationToken cancellationToken);

	/// <summary>
	/// Left the session which was joined.
	/// </summary>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>The result of left.</returns>
	Task<ResultBase> Leave(CancellationToken cancellationToken);
}
