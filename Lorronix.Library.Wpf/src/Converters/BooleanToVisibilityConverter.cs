/*
 * Maps a bool, or the And of several bools, to a Visibility. Inversed swaps which value is
 * Visible, and HiddenInsteadOfCollapsed turns any non-visible result into Hidden. The multi-value
 * Convert folds its bools and then hands the result to the single-value Convert, so both paths
 * apply the same switches.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lorronix.Library.Wpf.Converters;

public class BooleanToVisibilityConverter : IValueConverter, IMultiValueConverter
{
    public bool Inversed { get; set; }
    public bool HiddenInsteadOfCollapsed { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null counts as false; any other value is cast to bool, so it must be a bool.
        var boolValue = value != null && (bool)value;
        var visibility = Inversed
            ? boolValue ? Visibility.Collapsed : Visibility.Visible
            : boolValue ? Visibility.Visible : Visibility.Collapsed;

        // Example: with Inversed and HiddenInsteadOfCollapsed both set, true first becomes
        // Collapsed and then Hidden.
        return HiddenInsteadOfCollapsed && visibility != Visibility.Visible
            ? Visibility.Hidden
            : visibility;
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        bool? result = null;
        foreach (var value in values)
        {
            if (value is bool booleanValue)
            {
                if (!result.HasValue)
                {
                    result = booleanValue;
                }
                else
                {
                    result = result.Value && booleanValue;
                }
            }
        }
        // If no value was a bool, result is null, which the single-value Convert treats as false:
        // Collapsed, or Visible when Inversed.
        return Convert(result, targetType, parameter, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
