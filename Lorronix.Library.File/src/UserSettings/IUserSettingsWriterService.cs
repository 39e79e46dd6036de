namespace Lorronix.Library.File.UserSettings;

public interface IUserSettingsWriterService
{
    /// <summary>
    /// Stores the value under the section name; Delete removes that section.
    /// </summary>
    Task Write<T>(String sectionName, T value, CancellationToken cancellationToken);
    Task Delete(String sectionName, CancellationToken cancellationToken);

    /// <summary>
    /// Sets each key of the section to its value, keeping the section's other keys.
    /// </summary>
    Task WriteUserSettings(String sectionName, IDictionary<String, Object> settings, CancellationToken cancellationToken);

    /// <summary>
    /// Removes the given keys from the section, keeping its other keys.
    /// </summary>
    Task DeleteUserSettings(String sectionName, IEnumerable<String> keys, CancellationToken cancellationToken);
}
