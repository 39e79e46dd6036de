using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Microsoft.Extensions.Options;

namespace Lorronix.Library.Core.Localization;

/// <summary>
///     Configuration options for application locale management.
///     Defines available locales and default locale settings for localization support.
/// </summary>
public class ApplicationLocaleOptions
{
    /// <summary>
    ///     Gets or sets the current application locale (culture).
    ///     Defaults to the current system culture if not explicitly configured.
    /// </summary>
    public string Locale
    {
        // Initialised once per instance from the culture current at construction, so a culture
        // change afterwards does not alter an already built options object.
        get;
        set;
    } = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

    /// <summary>
    ///     Gets or sets the default application locale (culture).
    ///     Used as fallback when <see cref="Locale" /> is not set or invalid.
    /// </summary>
    public string DefaultLocale
    {
        get;
        set;
    } = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

    /// <summary>
    ///     Gets or sets the list of available application locales (cultures) supported by the application (e.g., "en-US",
    ///     "fr-FR", "de-DE").
    /// </summary>
    public IList<string> AvailableLocales
    {
        // Starts empty rather than null, so binding a configuration without this key still leaves
        // a usable list.
        get;
        set;
    } = new List<string>();
}
