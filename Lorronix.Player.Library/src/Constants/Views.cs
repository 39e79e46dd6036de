/*
 * Defines view names as constants, each value spelled exactly like its member name, so code can
 * refer to a view without repeating string literals.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Library.Constants;

[ExcludeFromCodeCoverage]
public static class Views
{
	public const string About = "About";
	public const string Changelog = "Changelog";
	public const string ConfigurationDialogContent = "ConfigurationDialogContent";
	public const string ExceptionDialogContent = "ExceptionDialogContent";

	/// <summary>
	/// These session and play views are kept apart from the About, Changelog and dialog content
	/// views above.
	/// </summary>
	public const string Play = "Play";
	public const string CreateSession = "CreateSession";
	public const string JoinSession = "JoinSession";
	public const string Sessions = "Sessions";
	public const string Applications = "Applications";
	public const string SelectSessionMode = "SelectSessionMode";
}
