/*
 * Localizer fixed to one culture: it loads strings only for that culture's name and reports that
 * culture as CurrentCulture for every lookup.
 */
using System.Globalization;
using Microsoft.Extensions.Localization;

namespace Lorronix.Library.Localization;

internal sealed class StringLocalizer : StringLocalizerBase
{
    public StringLocalizer(CultureInfo cultureInfo) : base(GetCultureName(cultureInfo))
    {
        CurrentCulture = cultureInfo;
    }

    protected override CultureInfo CurrentCulture { get; }

    private static string[] GetCultureName(CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(cultureInfo);
        return [cultureInfo.Name];
    }
}
