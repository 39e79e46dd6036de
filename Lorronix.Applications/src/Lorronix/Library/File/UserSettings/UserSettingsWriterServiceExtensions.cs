/*
 * Gives IUserSettingsWriterService two typed shortcuts that pass locale options or changelog
 * options to Write under a fixed section name.
 */
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Applications.Changelog;
using Lorronix.Applications.Localization;

namespace Lorronix.Library.File.UserSettings;

public static class UserSettingsWriterServiceExtensions
{
    extension(IUserSettingsWriterService userSettingsWriterService)
    {
        public async Task WritePlayerLocaleSettings(ApplicationLocaleUserOptions localeUserOptions, CancellationToken cancellationToken)
        {
            // Locale options go under the "Configuration" key and changelog options under
            // "Changelog", so each option object is stored under its own key.
            await userSettingsWriterService.Write("Configuration", localeUserOptions, cancellationToken);
        }
        
        public async Task WriteChangelogSettings(ChangelogUserOptions changelogUserOptions, CancellationToken cancellationToken)
        {
            await userSettingsWriterService.Write("Changelog", changelogUserOptions, cancellationToken);
        }
    }
}
