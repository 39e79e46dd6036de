namespace Lorronix.Library.Sessions;

/// <summary>
/// Class containing all the resource identifiers.
/// </summary>
public static class Texts
{
	/// <summary>
	/// Message when the session cannot be created because it has duplicated scenes.
	/// </summary>
	public const string Session_CreateSessionErrorDuplicatedScenes = "Session_CreateSessionErrorDuplicatedScenes";
}
