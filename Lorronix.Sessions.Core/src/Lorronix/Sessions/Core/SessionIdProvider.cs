/*
 * Builds session IDs by joining a random adjective and noun with a random two-digit suffix, then
 * stripping accents and non-alphanumeric characters.
 */
using System.Globalization;
using System.Security.Cryptography;
using RandomFriendlyNameGenerator;

namespace Lorronix.Sessions.Core;

/// <summary>
/// Provides functionality to generate unique session identifiers.
/// </summary>
public class SessionIdProvider : ISessionIdProvider
{
    public string Get()
    {
        var adjective = NameGenerator.Identifiers.Get(IdentifierComponents.Adjective);
        var noun = NameGenerator.Identifiers.Get(IdentifierComponents.Noun);

        // GetInt32(100) yields 0–99 and the "00" format pads single digits, so 7 becomes "07".
        // RemoveDiacritics also drops spaces or punctuation in the generated words.
        return Utils.RemoveDiacritics($"{adjective}The{noun}{RandomNumberGenerator.GetInt32(100).ToString("00", CultureInfo.InvariantCulture)}");
    }
}
