/*
 * Looks up strings in the Sessions resource set for the current UI culture and falls back to the
 * key itself when no translation exists.
 */
using Microsoft.Extensions.Localization;
using Lorronix.Sessions.Server.Resources;

namespace Lorronix.Sessions.Server.Localization;

internal sealed class StringLocalizer : IStringLocalizer
{
    public LocalizedString this[string name] 
    {
        get
        {
            var translation = Resources.Sessions.ResourceManager.GetString(name, System.Globalization.CultureInfo.CurrentUICulture);
            // An empty translation is returned as the empty string but is still flagged as not
            // found.
            return new LocalizedString(name, translation ?? name, translation is null || string.IsNullOrEmpty(translation));
        }
    }

    public LocalizedString this[string name, params object[] arguments] 
    {
        get
        {
            var translation = Resources.Sessions.ResourceManager.GetString(name, System.Globalization.CultureInfo.CurrentUICulture);
            // Formatting happens only for a non-empty translation. Otherwise the bare key is
            // returned and the arguments are dropped.
            return new LocalizedString(name, translation is not null && !string.IsNullOrEmpty(translation) ? string.Format(translation, arguments) : name, translation is null || string.IsNullOrEmpty(translation));
        }
    }

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
    {
        // Listing all strings is not supported and always throws.
        throw new NotSupportedException();
    }
}
