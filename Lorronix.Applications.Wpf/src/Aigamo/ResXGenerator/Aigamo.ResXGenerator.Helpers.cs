/*
 * Returns one of three supplied strings by the current UI culture's LCID: 3082 returns es_ES, 1069
 * returns eu_ES, and any other LCID returns fallback.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Aigamo.ResXGenerator;

internal static class Helpers
{
    public static string GetString_3082_1069(string fallback, string es_ES, string eu_ES)
    {
        return System.Globalization.CultureInfo.CurrentUICulture.LCID switch
        {
            1069 => eu_ES,
            3082 => es_ES,
            _ => fallback
        };
    }
}
