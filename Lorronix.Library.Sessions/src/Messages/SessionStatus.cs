namespace Lorronix.Library.Sessions.Messages;

/// <summary>
/// Posible status in the session connection.
/// </summary>
public enum SessionStatus
{
	/// <summary>
	/// The user has just joined the session.
	/// </summary>
	Joined,

	/// <summary>
	/// The user do not join to the session.
	/// </summary>
	Left,

	/// <summary>
	/// The user stopped a session.
	/// </summary>
	Stopped,

	/// <summary>
	/// Has no description, unlike the other values.
	/// </summary>
	Joining,
}
