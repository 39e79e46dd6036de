/*
 * Shows the target when an int equals NumberToCompare, or differs from it when InversedComparison
 * is set. Inversed then flips that outcome, and a failed check gives Collapsed, or Hidden when
 * that flag is set.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lorronix.Library.Wpf.Converters;

public class IntToVisibilityConverter : IValueConverter
{
    public bool Inversed { get; set; }
    public bool InversedComparison { get; set; }
    public int NumberToCompare { get; set; }
    public bool HiddenInsteadOfCollapsed { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        bool isEqual;
        if (InversedComparison)
        {
            // Example: with NumberToCompare 0, the value 3 passes and 0 fails. A value that is not
            // an int fails in both comparison modes.
            isEqual = value is int intValue && intValue != NumberToCompare;
        }
        else
        {
            isEqual = value is int intValue && intValue == NumberToCompare;
        }

        // Because a value that is not an int fails the comparison, Inversed makes such a value
        // Visible.
        if (Inversed)
        {
            isEqual = !isEqual;
        }

        if (isEqual)
        {
            return Visibility.Visible;
        }

        return HiddenInsteadOfCollapsed ? Visibility.Hidden : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
