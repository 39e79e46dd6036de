/*
 * Names the configuration section that holds user session settings.
 */
namespace Lorronix.Player.Library.Constants;

public static class UserConfigurations
{
	public const string SessionsUserConfigurationSectionName = "SessionsConfiguration";
}
