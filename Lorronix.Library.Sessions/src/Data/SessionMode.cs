namespace Lorronix.Library.Sessions.Data;

/// <summary>
/// The possible modes used to join a session.
/// </summary>
public enum SessionMode
{
	/// <summary>
	/// Local session.
	/// </summary>
	Local,

	/// <summary>
	/// Session in the cloud.
	/// </summary>
	Cloud,
}
