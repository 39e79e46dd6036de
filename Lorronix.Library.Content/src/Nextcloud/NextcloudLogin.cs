/*
 * Immutable shapes that System.Text.Json builds through their primary constructors: a request
 * response holding a poll token, an optional endpoint and an optional login.
 */
using System.Text.Json.Serialization;

namespace Lorronix.Library.Content.Nextcloud
{
	[method: JsonConstructor]
	public class NextcloudLoginPoll(string token, string? endpoint)
	{
		public string Token { get; } = token;
		public string? Endpoint { get; } = endpoint;
	}

	[method: JsonConstructor]
	public class NextcloudLoginRequestResponse(NextcloudLoginPoll poll, string? login)
	{
		public NextcloudLoginPoll Poll { get; } = poll;
		public string? Login { get; } = login;
	}
}
