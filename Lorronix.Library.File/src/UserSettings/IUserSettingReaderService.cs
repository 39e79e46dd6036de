/*
 * Reads one named user settings section as T, possibly null.
 */
namespace Lorronix.Library.File.UserSettings;

public interface IUserSettingReaderService
{
    Task<T?> Read<T>(String sectionName, CancellationToken cancellationToken);
}
