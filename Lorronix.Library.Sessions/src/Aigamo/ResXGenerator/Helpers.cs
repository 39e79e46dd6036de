/*
 * Picks one of three strings by the current UI culture's LCID: 1069 gives Basque, 3082 Spanish,
 * anything else the fallback.
 */
using System.Globalization;

namespace Aigamo.ResXGenerator;

internal static class Helpers
{
	public static string GetString_3082_1069(string fallback, string es_ES, string eu_ES)
	{
		return CultureInfo.CurrentUICulture.LCID switch
		{
			1069 => eu_ES, 
			3082 => es_ES, 
			_ => fallback, 
		};
	}
}
