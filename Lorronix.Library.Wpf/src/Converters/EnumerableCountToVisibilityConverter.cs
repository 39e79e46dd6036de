/*
 * Chooses a Visibility from whether a sequence has any items, with the same Inversed and
 * HiddenInsteadOfCollapsed switches as the bool converter.
 */
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lorronix.Library.Wpf.Converters;

public class EnumerableCountToVisibilityConverter : IValueConverter
{
    public bool Inversed { get; set; }
    public bool HiddenInsteadOfCollapsed { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Covariance lets sequences of reference types through this cast; null stays null and is
        // treated as empty.
        var enumerable = (IEnumerable<object>)value;
        var boolValue = enumerable != null && enumerable.Any();
        var visibility = Inversed
            ? boolValue ? Visibility.Collapsed : Visibility.Visible
            : boolValue ? Visibility.Visible : Visibility.Collapsed;

        // Example: an empty list with Inversed set gives Visible, and a non-empty one gives
        // Collapsed, or Hidden when that flag is set.
        return HiddenInsteadOfCollapsed && visibility != Visibility.Visible
            ? Visibility.Hidden
            : visibility;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
