/*
 * Picks one of three strings by the current UI culture, for the generated resource classes.
 */
namespace Aigamo.ResXGenerator
{
    internal static class Helpers
    {
        /// <summary>
        /// Retrieve specialized string for current UI culture.
        /// </summary>
        public static string GetString_3082_1069(string fallback, string es_ES, string eu_ES)
        {
            // Only exact LCIDs match, so any other culture gets fallback, including other Spanish
            // regions.
            switch(System.Globalization.CultureInfo.CurrentUICulture.LCID)
            {
                case 3082: return es_ES;
                case 1069: return eu_ES;
                default: return fallback;
            }
        }
   }
}
