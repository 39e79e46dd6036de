/*
 * Adds a single-setting write on top of the batch writer by wrapping one key/value pair in a
 * dictionary.
 */
namespace Lorronix.Library.File.UserSettings;

public static class IEncryptedUserSettingsWriterServiceExtensions
{
    public static async Task WriteUserSetting(this IEncryptedUserSettingsWriterService encryptedUserSettingsWriterService, string propertyName, string key, string value, CancellationToken cancellationToken)
    {
        // The dictionary compares keys ordinally, so matching is case-sensitive, and the batch
        // call receives exactly one entry.
        await encryptedUserSettingsWriterService.WriteUserSettings(propertyName, new Dictionary<string, string>(StringComparer.Ordinal) { { key, value } }, cancellationToken);
    }
}
