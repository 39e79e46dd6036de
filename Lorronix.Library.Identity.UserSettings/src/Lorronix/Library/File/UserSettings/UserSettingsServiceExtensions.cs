using Microsoft.Extensions.Configuration;
using Lorronix.Library.Identity.UserSettings;
using Lorronix.Library.Identity.UserSettings.Configuration;

namespace Lorronix.Library.File.UserSettings;

/// <summary>
/// Contains extension methods for the <see cref="IUserSettingsWriterService"/> interface.
/// </summary>
public static class UserSettingsServiceExtensions
{
    /// <summary>
    /// Saves the specified username in the user settings for the given service and cancellation token.
    /// </summary>
    /// <param name="userSettingsWriterService">The user settings writer service.</param>
    /// <param name="userName">The username to save.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public static async Task SaveUserName(this IUserSettingsWriterService userSettingsWriterService,
        string userName,
        CancellationToken cancellationToken)
    {
        // Section and key must match the section bound in AddIdentityUserConfiguration and the
        // IdentityUserOptions property name, or the saved name will not bind back into the
        // options.
        await userSettingsWriterService.WriteUserSetting(Lorronix.Library.Identity.UserSettings.Constants.IdentityUserConfigurationSectionName,
            Lorronix.Library.Identity.UserSettings.Constants.UserName, userName, cancellationToken);
    }

    /// <summary>
    /// Saves the option to remember the username in the user settings.
    /// </summary>
    /// <param name="userSettingsWriterService">The user settings writer service.</param>
    /// <param name="rememberUserName">Indicates whether to remember the username.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public static async Task SaveRememberUserName(this IUserSettingsWriterService userSettingsWriterService,
        bool rememberUserName,
        CancellationToken cancellationToken)
    {
        // The flag binds to the nullable RememberUserName, which stays null, not false, until this
        // value has been saved.
        await userSettingsWriterService.WriteUserSetting(Lorronix.Library.Identity.UserSettings.Constants.IdentityUserConfigurationSectionName,
            Lorronix.Library.Identity.UserSettings.Constants.RememberUserName, rememberUserName, cancellationToken);
    }
}
