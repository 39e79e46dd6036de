namespace Lorronix.Library.Sessions;

/// <summary>
/// Static class containing all the constants of the components that interact with sessions.
/// </summary>
public static class Constants
{
	/// <summary>
	/// The name of the http client that uses the sessions api.
	/// </summary>
	public const string SessionsHttpClientName = "SessionsHttpClient";

	/// <summary>
	/// The name of the http client that uses the sessions token api.
	/// </summary>
	public const string SessionsTokenHttpClientName = "SessionsTokenHttpClient";

	/// <summary>
	/// The name of the hub client that interacts with the sessions hub.
	/// </summary>
	public const string SessionsHubClientName = "SessionsHubClient";

	/// <summary>
	/// The name of the signalr connection to communicate with the sessions hub.
	/// </summary>
	public const string SessionsHubConnectionName = "SessionsHubClient";
}
