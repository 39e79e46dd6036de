using System.Threading.Tasks;

namespace Lorronix.Library.Sessions.Services;

/// <summary>
/// Handles the finish of a session.
/// </summary>
public interface ISessionFinishHandler
{
	/// <summary>
	/// Left the joined session.
	/// </summary>
	Task LeaveSession();

	/// <summary>
	/// Stop the joined session.
	/// </summary>
	Task StopInJoinedSession();

	/// <summary>
	/// Delete the created session.
	/// </summary>
	Task DeleteOwnedSession();
}
