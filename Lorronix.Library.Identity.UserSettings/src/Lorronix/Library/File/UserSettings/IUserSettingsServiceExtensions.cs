/*
 * Adds two extension methods to the settings writer; each reads the identity configuration
 * section, changes one field and writes the whole section back.
 */
using System;
using System.Threading.Tasks;
using Lorronix.Library.File.UserSettings.Entities;

namespace Lorronix.Library.File.UserSettings;

public static class IUserSettingsServiceExtensions
{
    /// <summary>
    /// Both methods use this key, so they read and write the same stored section.
    /// </summary>
    private const string PropertyName = "IdentityUserConfiguration";

    public static async Task SaveRememberUserName(this IUserSettingsWriterService userSettingsWriterService, bool storeUserName)
    {
        var identityUserConfiguration = userSettingsWriterService.GetSection<IdentityUserConfiguration>(PropertyName);
        identityUserConfiguration.StoreUserName = storeUserName;
        // The whole section is written back, so fields not changed above keep the values read at
        // the start.
        await userSettingsWriterService.SetSection(PropertyName, identityUserConfiguration);
    }


    public static async Task SaveUserName(this IUserSettingsWriterService userSettingsWriterService, string userName)
    {
        var identityUserConfiguration = userSettingsWriterService.GetSection<IdentityUserConfiguration>(PropertyName);
        // Only the user name changes here.
        identityUserConfiguration.UserName = userName;
        await userSettingsWriterService.SetSection(PropertyName, identityUserConfiguration);
    }
}
