using System.Runtime.CompilerServices;
using Lorronix.Library.File.UserSettings;
using Lorronix.Player.Library.Configuration;

namespace Lorronix.Library.File.UserSettings;

/// <summary>
/// Extension methods for saving player settings through the user settings writer.
/// </summary>
public static class UserSettingsWriterServiceExtensions
{
    /// <summary>
    /// Writes the player settings to the user settings file.
    /// </summary>
    /// <param name="userSettingsWriterService">The user settings writer service.</param>
    /// <param name="playerUserOptions">The player user options to write.</param>
    /// <param name="cancellationToken">A cancellation token to observe while waiting for the task to complete.</param>
    public static async Task WritePlayerSettings(
        this IUserSettingsWriterService userSettingsWriterService,
        PlayerUserOptions playerUserOptions,
        CancellationToken cancellationToken)
    {
        // The section name must match the "Configuration" section bound in AddUserConfiguration,
        // or saved values will not be read back.
        await userSettingsWriterService.Write("Configuration",
            playerUserOptions, cancellationToken);
    }
}
