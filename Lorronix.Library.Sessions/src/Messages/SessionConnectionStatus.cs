namespace Lorronix.Library.Sessions.Messages;

/// <summary>
/// Posible status in the session connection.
/// </summary>
public enum SessionConnectionStatus
{
	/// <summary>
	/// Connected with the session.
	/// </summary>
	Connected,

	/// <summary>
	/// Disconnected from the session.
	/// </summary>
	Disconnected,

	/// <summary>
	/// The session connection is being reestablished.
	/// </summary>
	Reconnecting,

	/// <summary>
	/// The session connection was reestablished.
	/// </summary>
	Reconnected,
}
