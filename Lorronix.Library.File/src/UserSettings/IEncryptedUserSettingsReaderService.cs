/*
 * Declares an async lookup that returns one string setting, found by property name and key.
 */
namespace Lorronix.Library.File.UserSettings;

public interface IEncryptedUserSettingsReaderService
{
    Task<string> ReadUserSetting(string propertyName, string key, CancellationToken cancellationToken);
}
