namespace Lorronix.Library.File.UserSettings;

public interface IUserSettingsWriterService
{
    /// <summary>
    /// Stores the value under the section name; Delete removes that section.
    /// </summary>
    Task Write<T>(String sectionName, T value, CancellationToken cancellationToken);
    Task Delete(String sectionName, CancellationToken cancellationToken);
}
