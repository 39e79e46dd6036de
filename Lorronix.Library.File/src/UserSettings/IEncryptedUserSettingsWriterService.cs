/*
 * Declares an async write of a batch of string key/value settings under one property name.
 */
namespace Lorronix.Library.File.UserSettings;

public interface IEncryptedUserSettingsWriterService
{
    Task WriteUserSettings(string propertyName, IDictionary<string, string> settings, CancellationToken cancellationToken);
}
