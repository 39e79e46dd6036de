using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Library.Sessions.Services;

/// <summary>
/// A service that manages the sessions modes.
/// </summary>
public interface ISessionModeService
{
	/// <summary>
	/// Gets the session mode.
	/// </summary>
	/// <param name="sessionIdentifier">The session identifier.</param>
	/// <returns>The session mode or null if not exists.</returns>
	SessionMode? Get(string sessionIdentifier);

	/// <summary>
	/// Add a session mode.
	/// </summary>
	/// <param name="sessionIdentifier">The session identifier.</param>
	/// <param name="sessionMode">The session mode.</param>
	/// <param name="cancellationToken">A cancellation token to cancel this operation.</param>
	Task Add(string sessionIdentifier, SessionMode sessionMode, CancellationToken cancellationToken);

	/// <summary>
	/// Removes a session mode.
	/// </summary>
	/// <param name="sessionIdentifier">The session identifier.</param>
	/// <param name="cancellationToken">A cancellation token to cancel this operation.</param>
	Task Remove(string sessionIdentifier, CancellationToken cancellationToken);

	/// <summary>
	/// Removes all the session identifiers that are not in the session identifier collection.
	/// </summary>
	/// <param name="haystack">The session identifier collection to search.</param>
	/// <param name="cancellationToken">A cancellation token to cancel this operation.</param>
	Task RemoveIfNotInCollection(IEnumerable<string> haystack, CancellationToken cancellationToken);
}
