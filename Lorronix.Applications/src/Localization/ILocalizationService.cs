/*
 * Holds the current, default and available cultures, with an event for culture changes, and lets
 * callers set the current culture by name or by CultureInfo.
 */
using System.Globalization;

namespace Lorronix.Applications.Localization
{
    public interface ILocalizationService
    {
        event EventHandler OnCultureChanged;

        CultureInfo CurrentCulture { get; }
        CultureInfo DefaultCulture { get; }
        IEnumerable<CultureInfo> AvailableCultures { get; }

        void SetCurrentCulture(string cultureName);
        void SetCurrentCulture(CultureInfo cultureInfo);
    }
}
