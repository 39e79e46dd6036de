/*
 * Turns a CultureInfo, or a sequence of them, into short readable names of the form "Language
 * (Region)", each with its first letter capitalized. A sequence is joined with ", " and can first
 * be sorted ordinally. Before converting, the default thread cultures are copied onto the current
 * thread, so DisplayName follows them. Any other value gives an empty string.
 */
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace Lorronix.Library.Wpf.Converters;

public partial class CultureDisplayNameConverter : IValueConverter
{
    /// <summary>
    /// Language is a word before " (", and Details is the text in the parentheses: letters, digits,
    /// commas and spaces only.
    /// </summary>
    private const string DisplayNamePattern = @"(?<Language>\w+) \((?<Details>[\w,\s]*)\)";
    /// <summary>
    /// Region is the word after the first "word, " in Details, so it matches only when Details
    /// holds a comma.
    /// </summary>
    private const string RegionNamePattern = @"\w+, (?<Region>\w+)";

    public bool OrderByDisplayName { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The culture is copied only when both defaults are set; otherwise the thread keeps its
        // own cultures.
        if (Thread.CurrentThread != null
            && CultureInfo.DefaultThreadCurrentCulture != null
            && CultureInfo.DefaultThreadCurrentUICulture != null)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture;
        }

        if (value is CultureInfo cultureInfo)
        {
            return ConvertCultureInfo(cultureInfo);
        }
        if (value is IEnumerable<CultureInfo> cultures)
        {
            var displayNames = cultures.Select(ConvertCultureInfo);
            if (OrderByDisplayName)
            {
                // Ordinal order compares code points, so it sorts the names as they are shown
                // after capitalization.
                displayNames = displayNames.Order(StringComparer.Ordinal);
            }
            // Example: cultures whose names come out as "German" and "English" give "English,
            // German" when sorted.
            return string.Join(", ", displayNames);
        }

        return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// ExplicitCapture keeps only the named groups, and each match times out after 1000 ms.
    /// </summary>
    [GeneratedRegex(DisplayNamePattern, RegexOptions.ExplicitCapture, 1000)]
    private static partial Regex DisplayNameRegex { get; }
    [GeneratedRegex(RegionNamePattern, RegexOptions.ExplicitCapture, 1000)]
    private static partial Regex RegionNameRegex { get; }

    private static string ConvertCultureInfo(CultureInfo cultureInfo)
    {
        var displayName = cultureInfo.DisplayName;
        // Example: a name "English (United States)" has no comma in its Details, so it shortens to
        // "English"; "Serbian (Latin, Serbia)" becomes "Serbian (Serbia)". A name that does not
        // match is kept whole.
        var displayNameMatch = DisplayNameRegex.Match(displayName);
        if (displayNameMatch.Success)
        {
            displayName = displayNameMatch.Groups["Language"].Value;
            var regionNameMatch = RegionNameRegex.Match(displayNameMatch.Groups["Details"].ToString());
            if (regionNameMatch.Success)
            {
                displayName = $"{displayName} ({regionNameMatch.Groups["Region"]})";
            }
        }
        return Capitalize(displayName);
    }

    /// <summary>
    /// Uppercases only the first character, with invariant rules, and keeps the rest as it is.
    /// </summary>
    private static string Capitalize(string value) => $"{value[0].ToString().ToUpperInvariant()}{value.AsSpan(1)}";
}
