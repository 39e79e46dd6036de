/*
 * Gives the path of the file where user settings are stored.
 */
namespace Lorronix.Library.File.UserSettings;

public interface IUserSettingsResolverService
{
    String ResolveUserSettingsFilePath();
}
