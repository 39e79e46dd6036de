/*
 * Defines one double-dash option string and a set of names shared by callers, so each name is
 * spelled in one place.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Library.Constants;

[ExcludeFromCodeCoverage]
public static class Parameters
{
	/// <summary>
	/// The only value here that differs from its member name: it starts with two dashes and is
	/// lowercase.
	/// </summary>
	public const string IglooParameter = "--igloo";

	public const string ApplicationIsUpdated = "ApplicationIsUpdated";

	public const string IsDownloadAvailable = "IsDownloadAvailable";

	public const string SessionCreateAndJoin = "SessionCreateAndJoin";

	public const string SessionCreateMode = "SessionCreateMode";

	public const string Engine = "Engine";

	public const string ChangelogContentParameterName = "ChangelogContentParameterName";

}
