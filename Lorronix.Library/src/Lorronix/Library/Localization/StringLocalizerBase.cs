/*
 * Holds one string table per culture, loaded once at construction, and answers lookups through the
 * derived class's CurrentCulture. A missing key falls back to the key itself with ResourceNotFound
 * set, instead of throwing.
 */
using System.Globalization;
using Microsoft.Extensions.Localization;

namespace Lorronix.Library.Localization;

public abstract class StringLocalizerBase : IStringLocalizer
{
    private readonly Dictionary<CultureInfo, IDictionary<string, string>> _stringsByCulture = [];

    protected StringLocalizerBase(IEnumerable<string> availableLocales)
    {
        foreach (string availableLocale in availableLocales)
        {
            CultureInfo cultureInfo = new(availableLocale);
            IDictionary<string, string>? result = null;
            // Parse takes no arguments, so the culture reaches it only through this thread's
            // CurrentCulture and CurrentUICulture, which leaves the caller's own culture
            // untouched.
            Thread thread = new(() => { result = ResxParser.Parse(); })
            {
                CurrentCulture = cultureInfo,
                CurrentUICulture = cultureInfo
            };
            thread.Start();
            // Join waits for the thread, so result is assigned before it is stored; a repeated
            // locale name overwrites the earlier entry.
            thread.Join();
            _stringsByCulture[cultureInfo] = result!;
        }
    }

    protected abstract CultureInfo CurrentCulture { get; }


    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        => GetAllStrings(CurrentCulture);

    public IEnumerable<LocalizedString> GetAllStrings(CultureInfo cultureInfo)
    {
        List<LocalizedString> strings = [];

        foreach (KeyValuePair<string, string> entry in _stringsByCulture[cultureInfo])
        {
            strings.Add(new LocalizedString(entry.Key, entry.Value));
        }

        return strings;
    }

    public LocalizedString this[string name]
    {
        get
        {
            ArgumentNullException.ThrowIfNull(name);

            string? value = null;
            if (_stringsByCulture.TryGetValue(CurrentCulture, out IDictionary<string, string>? strings))
            {
                value = strings.TryGetValue(name, out string? v) ? v : null;
            }

            // Example: a missing Title yields the value Title with ResourceNotFound true.
            return new LocalizedString(name, value ?? name, value == null);
        }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            ArgumentNullException.ThrowIfNull(name);

            string? value = null;
            if (_stringsByCulture.TryGetValue(CurrentCulture, out IDictionary<string, string>? strings))
            {
                value = strings.TryGetValue(name, out string? v) ? v : null;
            }

            // For a missing key the name itself becomes the format string, so any braces in it are
            // read as placeholders.
            string format = string.Format(CurrentCulture, value ?? name, arguments);

            return new LocalizedString(name, format, value == null);
        }
    }
}
