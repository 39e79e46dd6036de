/*
 * Wraps single-entry write and delete calls for IUserSettingsWriterService, turning each into the
 * batch form that the service exposes.
 */
namespace Lorronix.Library.File.UserSettings;

public static class IUserSettingsServiceExtensions
{
    public static async Task WriteUserSetting(this IUserSettingsWriterService userSettingsWriterService, string propertyName, string key, object value, CancellationToken cancellationToken)
    {
        // Values here are untyped objects, and the one-entry dictionary compares keys ordinally,
        // so case matters.
        await userSettingsWriterService.WriteUserSettings(propertyName, new Dictionary<string, object>(StringComparer.Ordinal) { { key, value } }, cancellationToken);
    }

    public static async Task DeleteUserSetting(this IUserSettingsWriterService userSettingsWriterService, string propertyName, string key, CancellationToken cancellationToken)
    {
        // The key is passed as a one-element collection expression, whose type comes from the
        // DeleteUserSettings parameter.
        await userSettingsWriterService.DeleteUserSettings(propertyName, [key], cancellationToken);
    }
}
