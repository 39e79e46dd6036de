/*
 * Builds the widget's view model with sample cultures and no services, so it can be constructed
 * without dependency injection.
 */
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Localization;

namespace Lorronix.Applications.Wpf.Localization.ViewModels.Design;

public class DesignLocalizationWidgetViewModel : LocalizationWidgetViewModel
{
    public DesignLocalizationWidgetViewModel()
        : base(
            null!,
            Options.Create(new ApplicationLocaleUserOptions()),
            null!
        )
    {
        AvailableCultures = [new CultureInfo("es-ES"), new CultureInfo("en-US")];
        // The change handler runs here but returns at once, because the localization service is
        // null.
        CurrentCulture = AvailableCultures.First();
    }
}
