/*
 * Exposes a localized error message about duplicated scene identifiers; each read resolves it
 * again through Helpers using the current UI culture.
 */
using Aigamo.ResXGenerator;

namespace Lorronix.Library.Sessions.Resources;

internal static class Session_ResXGenerator
{
	public static string CreateSessionErrorDuplicatedScenes
	{
		get
		{
			return Helpers.GetString_3082_1069("The following scenes contain duplicate identifiers:", "Las siguientes escenas contienen identificadores duplicados:", "Honako eszena hauek identifikadore bikoiztuak dituzte:");
		}
	}
}
