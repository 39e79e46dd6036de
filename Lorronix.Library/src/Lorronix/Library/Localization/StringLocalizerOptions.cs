/*
 * Localizer settings: Locale and DefaultLocale are required names, and AvailableLocales starts as
 * an empty list rather than null.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Localization;

public class StringLocalizerOptions
{
    [Required] public string Locale { get; set; }

    [Required] public string DefaultLocale { get; set; }

    [Required] public IList<string> AvailableLocales { get; set; } = new List<string>();
}
