/*
 * Returns one of three strings based on the current UI culture's LCID, using the fallback for any
 * other LCID.
 */
using System.Globalization;

namespace Aigamo.ResXGenerator;

internal static class Helpers
{
    public static string GetString_3082_1069(string fallback, string es_ES, string eu_ES) => CultureInfo.CurrentUICulture.LCID switch
    {
        3082 => es_ES,
        1069 => eu_ES,
        _ => fallback
    };
}
