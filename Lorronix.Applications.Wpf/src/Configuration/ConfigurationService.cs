/*
 * Adds a WPF dialog to the shared configuration service. ShowGlobalConfigurationDialog collects
 * groups from GetConfigurationGroups and shows them non-modally through Prism's dialog service, in
 * the content named by ConfigurationOptions. Subclasses set Title and can use the localizer.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Prism.Services.Dialogs;
using Lorronix.Applications.Configuration;
using Lorronix.Library.Wpf.Dialogs;

namespace Lorronix.Applications.Wpf.Configuration;

public abstract class ConfigurationService(
    IDialogService dialogService,
    IOptions<ConfigurationOptions> configurationOptionsAccessor,
    IStringLocalizer stringLocalizer
) : Applications.Configuration.ConfigurationService(), IConfigurationService
{
    private readonly IDialogService _dialogService = dialogService;
    private readonly ConfigurationOptions _configurationOptions = configurationOptionsAccessor.Value;
    protected readonly IStringLocalizer _stringLocalizer = stringLocalizer;

    protected string Title { get; set; } = string.Empty;

    public void ShowGlobalConfigurationDialog()
    {
        IEnumerable<ConfigurationGroup> data = GetConfigurationGroups();

        // The parameter keys must match what the dialog content reads. The button entries carry
        // localized text, and the empty callback means closing the dialog triggers nothing here.
        _dialogService.Show(
            _configurationOptions.ConfigurationDialogContentName,
            new DialogParameters
            {
                { "Title", Title },
                { "Data", data },
                { "PositiveButtonId", _stringLocalizer.GetString("Configuration_CopyData").Value },
                {
                    "NegativeButtonId",
                    _stringLocalizer.GetString("General_Close").Value
                },
            },
            _ => { }
        );
    }
}
