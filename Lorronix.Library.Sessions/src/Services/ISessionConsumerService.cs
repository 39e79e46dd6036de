using FluentResults;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Library.Sessions.Services;

/// <summary>
/// A service to manage joinings sessions.
/// </summary>
public interface ISessionConsumerService
{
	/// <summary>
	/// Gets the session that the user has joined.
	/// </summary>
	IndexSessionData Session
	{
		// Null when the user has not joined a session.
		get;
	}

	/// <summary>
	/// True if the user is in a session.
	/// </summary>
	bool IsInSession
	{
		get;
	}

	/// <summary>
	/// True if the user can join a session.
	/// </summary>
	public bool CanJoin
	{
		get;
	}

	/// <summary>
	/// True if the user can left a session.
	/// </summary>
	public bool CanLeave
	{
		get;
	}

	/// <summary>
	/// The number of current connections for the organization.
	/// </summary>
	int? CurrentOrganizationConnections
	{
		// Nullable because the value is unknown until a count update arrives.
		get;
	}

	/// <summary>
	/// The number of current connections of the session.
	/// </summary>
	int? CurrentSessionConnections
	{
		// Nullable, since no count exists before a session connection update is received.
		get;
	}

	/// <summary>
	/// The maximum allowed connections for the organization.
	/// </summary>
	int? MaxOrganizationConnections
	{
		// Nullable until the first organization connection update supplies the limit.
		get;
	}

	/// <summary>
	/// The maximum allowed connections for the session.
	/// </summary>
	int? MaxSessionConnections
	{
		// Nullable until the first session connection update supplies the limit.
		get;
	}

	/// <summary>
	/// True if the current user is the session owner.
	/// </summary>
	bool IsSessionOwner
	{
		// Describes the joined Session, not an arbitrary session.
		get;
	}

	/// <summary>
	/// Joins the session with the selected identifier.
	/// </summary>
	/// <param name="sessionId">The session identifier to join.</param>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>The result of joining in the selected session.</returns>
	Task<ResultBase> Join(string sessionId, CancellationToken cancellationToken);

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

	/// <summary>
	/// Gets all the sessions.
	/// </summary>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>The list of sessions.</returns>
	Task<IEnumerable<IndexSessionData>> GetSessions(CancellationToken cancellationToken);

	/// <summary>
	/// Creates a session.
	/// </summary>
	/// <param name="data">The session data to create.</param>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>The result of the creation.</returns>
	Task<Result<string>> Create(CreateSessionData data, CancellationToken cancellationToken);

	/// <summary>
	/// Deletes all the sessions created by the current user.
	/// </summary>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>Tje result of the delete.</returns>
	Task<ResultBase> Delete(CancellationToken cancellationToken);

	/// <summary>
	/// Deletes a session created by the current user, using its identifier.
	/// </summary>
	/// <param name="sessionId">The session identifier.</param>
	/// <param name="cancellationToken">The cancellation token to cancel this process.</param>
	/// <returns>Tje result of the delete.</returns>
	Task<ResultBase> Delete(string sessionId, CancellationToken cancellationToken);
}
