/*
 * Holds the current, default and available cultures taken from string localizer options, and
 * switches culture on request. The constructor builds the default and available cultures, then
 * applies the configured locale through the same path used for later changes. Each switch calls
 * CultureSwitcher with the new name and the default locale, stores the culture, then raises
 * OnCultureChanged, so handlers already see the new CurrentCulture.
 */
using System.Globalization;

using Microsoft.Extensions.Options;

using Lorronix.Library.Localization;

namespace Lorronix.Applications.Localization;

public class LocalizationService : ILocalizationService
{
    private readonly StringLocalizerOptions _stringLocalizerOptions;

    /// <summary>
    /// Starts with an empty delegate, so raising the event needs no null check.
    /// </summary>
    public event EventHandler OnCultureChanged = delegate { };

    public CultureInfo CurrentCulture { get; private set; }
    public CultureInfo DefaultCulture { get; }
    public IEnumerable<CultureInfo> AvailableCultures { get; }

    public LocalizationService(
        IOptions<StringLocalizerOptions> stringLocalizerOptionsAccessor
    )
    {
        _stringLocalizerOptions = stringLocalizerOptionsAccessor.Value;

        DefaultCulture = new CultureInfo(_stringLocalizerOptions.DefaultLocale);

        AvailableCultures = [.. _stringLocalizerOptions.AvailableLocales.Select(l => new CultureInfo(l))];

        SetCurrentCulture(_stringLocalizerOptions.Locale);
    }

    public void SetCurrentCulture(string cultureName)
    {
        SetCurrentCulture(new CultureInfo(cultureName));
    }

    public void SetCurrentCulture(CultureInfo cultureInfo)
    {
        CultureSwitcher.Switch(cultureInfo.Name, _stringLocalizerOptions.DefaultLocale);

        CurrentCulture = cultureInfo;
        OnCultureChanged(this, EventArgs.Empty);
    }
}
