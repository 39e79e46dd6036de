/*
 * Tells whether an identifier contains one fixed word as a whole token. It uses a
 * source-generated, case-insensitive regex, and null or empty input gives false.
 */
using System.Text.RegularExpressions;

namespace Lorronix.Library.Applications;

public static partial class ApplicationData
{
    public static bool IsLikeDefaultIdentifier(string? identifier)
    {
        bool result = false;

        if (!string.IsNullOrEmpty(identifier))
            result = DefaultIdentifierRegex().Match(identifier).Success;

        return result;
    }

    /// <summary>
    /// The word must start at a word boundary or underscore and be followed by one. An optional
    /// hyphen or underscore may trail it, and matching times out after 1000 ms.
    /// </summary>
    [GeneratedRegex(@"(?:\b|_)SceneLoader(?=\b|_)[-_]?", RegexOptions.IgnoreCase, 1000)]
    private static partial Regex DefaultIdentifierRegex();
}
