/*
 * Provides the player's way of displaying a changelog: the base ChangelogService supplies the
 * content, and this override shows it in a dialog.
 */
using Lorronix.Applications.Changelog;
using Lorronix.Applications.Localization;
using Lorronix.Library.Core.Utilities;
using Prism.Services.Dialogs;
using Microsoft.Extensions.Options;
using Lorronix.Library.File.UserSettings;

namespace Lorronix.Player.Library.Wpf.Changelog;

internal sealed class PlayerChangelogService : ChangelogService
{
    private readonly IDialogService _dialogService;

    public PlayerChangelogService(
        IChangelogContentProvider changelogContentProvider,
        IDialogService dialogService,
        ILocalizationService localizationService,
        IOptions<ChangelogUserOptions> changelogUserOptionsAccessor,
        IUserSettingsWriterService userSettingsWriterService,
        IVersionProvider versionProvider)
        : base(
            changelogContentProvider,
            localizationService,
            changelogUserOptionsAccessor,
            userSettingsWriterService,
            versionProvider)
    {
        _dialogService = dialogService;
    }

    protected override async Task ShowChangelogView(
        string changelogContent,
        CancellationToken cancellationToken)
    {
        // The content travels under the key ChangelogContentParameterName, so the dialog
        // registered as Changelog has to look it up under that exact string.
        var parameters = new DialogParameters
        {
            { "ChangelogContentParameterName", changelogContent },
        };

        // Awaiting the call ties the completion of ShowChangelogView to the task returned by
        // ShowAsync.
        await _dialogService.ShowAsync(
            "Changelog",
            parameters,
            cancellationToken);
    }
}
