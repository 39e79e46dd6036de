/*
 * Counts how many bound values have non-empty text, for use as a column count. In design mode it
 * returns the number of values, so every slot is counted.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lorronix.Library.Wpf.Converters;

public partial class DialogButtonsToColumnsConverter : IMultiValueConverter
{
    internal Func<bool> DesignModeProvider { get; set; } = () => DesignerProperties.GetIsInDesignMode(new DependencyObject());

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (DesignModeProvider())
        {
            return values.Length;
        }

        // A value counts when it is non-null and its ToString is non-empty. Example: {"OK", null,
        // ""} gives 1.
        return values.Count(value => value != null && !string.IsNullOrEmpty(value.ToString()));
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
