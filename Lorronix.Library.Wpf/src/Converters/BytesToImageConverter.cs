/*
 * Decodes a byte array into a frozen BitmapImage for image bindings. In design mode, or when the
 * value is null, it returns UnsetValue so the binding falls back.
 */
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Lorronix.Library.Wpf.Converters;

public class BytesToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (DesignModeProvider()) return DependencyProperty.UnsetValue;
        if (value == null) return DependencyProperty.UnsetValue;

        var bytes = (byte[])value;

        var bitmap = new BitmapImage();

        bitmap.BeginInit();
        // OnLoad reads the whole stream during EndInit, so the bitmap keeps no link to the
        // MemoryStream afterwards.
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        bitmap.StreamSource = new MemoryStream(bytes);
        bitmap.EndInit();

        // Freezing makes the bitmap read-only and usable from threads other than the one that
        // created it.
        bitmap.Freeze();

        return bitmap;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    /// <summary>
    /// Replaceable within the assembly; by default it asks the WPF designer whether it is running.
    /// </summary>
    internal Func<bool> DesignModeProvider { get; set; } = () => DesignerProperties.GetIsInDesignMode(new DependencyObject());
}
