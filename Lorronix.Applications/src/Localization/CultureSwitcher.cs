/*
 * Applies a UI language across the application, falling back to the default culture name when the
 * requested one does not exist, while keeping the installed UI culture's date and number formats.
 */
using System.Globalization;

namespace Lorronix.Applications.Localization;

public static class CultureSwitcher
{
    public static void Switch(string cultureName, string defaultCultureName)
    {
        var cultureInfo = new CultureInfo(CultureInfoExtensions.DoesCultureExist(cultureName)
            ? cultureName
            : defaultCultureName)
        {
            DateTimeFormat = CultureInfo.InstalledUICulture.DateTimeFormat,
            NumberFormat = CultureInfo.InstalledUICulture.NumberFormat
        };

        // Setting the defaults covers threads created later, and the following lines cover the
        // calling thread.
        CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
        CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
        CultureInfo.CurrentCulture = cultureInfo;
        CultureInfo.CurrentUICulture = cultureInfo;
        Thread.CurrentThread.CurrentCulture = cultureInfo;
        Thread.CurrentThread.CurrentUICulture = cultureInfo;
    }
}
