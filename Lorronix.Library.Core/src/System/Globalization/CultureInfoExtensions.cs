// ReSharper disable once CheckNamespace
namespace System.Globalization;

public static class CultureInfoExtensions
{
    /// <summary>
    /// Scans every known culture, and the name match ignores case, so "EN-us" matches "en-US".
    /// </summary>
    public static bool DoesCultureExist(string cultureName)
        => CultureInfo.GetCultures(CultureTypes.AllCultures)
            .Any(culture => string.Equals(culture.Name, cultureName, StringComparison.OrdinalIgnoreCase));
}
