/*
 * Shows the target when at least one bound value has non-empty text and collapses it otherwise. In
 * design mode it always returns Visible.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lorronix.Library.Wpf.Converters;

public partial class DialogButtonsToVisibilityConverter : IMultiValueConverter
{
    internal Func<bool> DesignModeProvider { get; set; } = () => DesignerProperties.GetIsInDesignMode(new DependencyObject());

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (DesignModeProvider())
        {
            return Visibility.Visible;
        }

        // Example: {null, "", "Cancel"} is Visible, while all-empty values, or no values at all,
        // give Collapsed.
        return values.FirstOrDefault(value => value != null && !string.IsNullOrEmpty(value.ToString())) != null
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
