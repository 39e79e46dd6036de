/*
 * Exposes the available cultures and the selected one for binding, and turns each selection into a
 * culture change. A pick is applied through the localization service, its name is saved to the
 * user locale options when it differs from the stored one, and the culture list is then
 * republished. The constructor must assign all three services before setting CurrentCulture,
 * because that setter already runs the change handler.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Localization;
using Lorronix.Library.File.UserSettings;
using Microsoft.Extensions.Localization;
using System.Threading;

namespace Lorronix.Applications.Wpf.Localization.ViewModels;

[ExcludeFromCodeCoverage]
public partial class LocalizationWidgetViewModel : ObservableObject
{
    /// <summary>
    /// The options object from the accessor; its Locale is updated in place, so later comparisons
    /// see the saved name.
    /// </summary>
    private readonly ApplicationLocaleUserOptions _applicationLocaleUserOptions;
    private readonly ILocalizationService _localizationService;
    private readonly IUserSettingsWriterService _userSettingsWriterService;

    [ObservableProperty]
    public partial CultureInfo? CurrentCulture { get; set; }
    [ObservableProperty]
    public partial IEnumerable<CultureInfo>? AvailableCultures { get; set; }

    public LocalizationWidgetViewModel(
        ILocalizationService localizationService,
        IOptions<ApplicationLocaleUserOptions> applicationLocaleUserOptionsAccessor,
        IUserSettingsWriterService userSettingsWriterService)
    {
        _localizationService = localizationService;
        _applicationLocaleUserOptions = applicationLocaleUserOptionsAccessor.Value;
        _userSettingsWriterService = userSettingsWriterService;

        if (_localizationService is not null)
        {
            AvailableCultures = _localizationService.AvailableCultures.ToArray();
            CurrentCulture = _localizationService.CurrentCulture;
        }
    }

    async partial void OnCurrentCultureChanged(
        CultureInfo? value)
    {
        if (_localizationService is null)
        {
            return;
        }
        _localizationService.SetCurrentCulture(value!);
        // Names compare ordinally and case-sensitively: with 'en-US' stored, choosing 'es-ES'
        // writes 'es-ES', while choosing 'en-US' skips the write.
        if (_applicationLocaleUserOptions.Locale is null || !_applicationLocaleUserOptions.Locale.Equals(value!.Name))
        {
            _applicationLocaleUserOptions.Locale = value!.Name;
            try
            {
                await _userSettingsWriterService.WritePlayerLocaleSettings(
                    _applicationLocaleUserOptions,
                    CancellationToken.None
                );
            }
            catch (Exception)
            {
                // The settings could not be saved; the culture stays applied for this session.
            }
        }
        // A new array raises PropertyChanged, so bound lists re-read the cultures after the
        // switch.
        AvailableCultures = _localizationService.AvailableCultures.ToArray();
    }
}
