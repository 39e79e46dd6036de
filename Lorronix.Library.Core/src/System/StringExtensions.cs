// ReSharper disable once CheckNamespace
namespace System;

/// <summary>
///     Miscellaneous string helpers to ease dealing with text inputs.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    ///   Returns the first n characters or the whole string and adds '...' as a suffix if <paramref name="value"/> exceeds
    ///   <paramref name="maxChars"/>. Doing so it prevents truncating multibyte sequences. Handy when limited regarding
    ///   presentation space in the UI.
    /// </summary>
    /// <param name="value">Input string.</param>
    /// <param name="maxChars">Maximum number of chars.</param>
    public static string Truncate(this string value, int maxChars)
    {
        // of course limiting by max bytes instead is also valid, however, there may be a multitude of multibyte
        // characters near that byte-length based limit thus we cannot cut off just arbitrarily

        return value.Length <= maxChars
            ? value
            : $"{value.AsSpan(0, maxChars)}...";
    }
}
