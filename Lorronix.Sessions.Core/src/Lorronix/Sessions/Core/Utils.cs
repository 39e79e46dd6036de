using System.Globalization;
using System.Text;

namespace Lorronix.Sessions.Core;

// ReSharper disable once InconsistentNaming
/// <summary>
/// Provides string manipulation utilities.
/// </summary> 
public static class Utils
{
    /// <summary>
    /// Removes diacritical marks (accents) from a string, keeping only letters and decimal digits.
    /// </summary>
    public static string RemoveDiacritics(string text)
    {
        // FormD splits accented letters into a base letter and a combining mark. The filter below
        // drops the mark, so "é" becomes "e".
        var normalized = text.Normalize(NormalizationForm.FormD);
        var sb = new StringBuilder(normalized.Length);

        for (var i = 0; i < normalized.Length; i++)
        {
            var c = normalized[i];
            var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);

            // Only keep upper- and lowercase letters and decimal digits
            if (unicodeCategory == UnicodeCategory.UppercaseLetter
                || unicodeCategory == UnicodeCategory.LowercaseLetter
                || unicodeCategory == UnicodeCategory.DecimalDigitNumber)
            {
                // Spaces, hyphens and punctuation are dropped as well, so "Café-Noir" becomes
                // "CafeNoir". An empty string returns empty.
                sb.Append(c);
            }
        }

        // Recomposes whatever decomposed sequences remain into their composed form.
        return sb.ToString().Normalize(NormalizationForm.FormC);
    }
}
