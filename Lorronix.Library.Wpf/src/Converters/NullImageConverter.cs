/*
 * Loads an image from a string that is either an existing file path or a pack URI. A file is
 * decoded with BitmapFrame; otherwise the string is parsed as an absolute URI and the application
 * resource stream is read into a BitmapImage. Design mode, other values and failed lookups return
 * UnsetValue, so the binding falls back.
 */
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Lorronix.Library.Wpf.Converters;

public partial class NullImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (DesignModeProvider()) return DependencyProperty.UnsetValue;

        // Passes only non-empty strings that begin with "pack" or name an existing file.
        if (IsValidResource(value))
        {
            var uriPath = (string)value;

            if (System.IO.File.Exists(uriPath))
            {
                // OnLoad decodes the whole file before the using block closes the stream.
                using (var strm = System.IO.File.OpenRead(uriPath))
                {
                    return BitmapFrame.Create(strm, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
            }

            // Relative paths cannot be parsed as absolute URIs and end here.
            if (!Uri.TryCreate(uriPath, UriKind.Absolute, out var packUri)) return DependencyProperty.UnsetValue;

            System.Windows.Resources.StreamResourceInfo resourceInfo;
            try
            {
                resourceInfo = Application.GetResourceStream(packUri);
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException)
            {
                return DependencyProperty.UnsetValue;
            }

            if (resourceInfo?.Stream == null) return DependencyProperty.UnsetValue;

            // The stream is disposed when this block ends, so OnLoad is needed to read the image
            // before that.
            using (var stream = resourceInfo.Stream)
            {
                var bitmap = new BitmapImage();

                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();

                return bitmap;
            }
        }

        return DependencyProperty.UnsetValue;
    }

    private static bool IsValidResource(object value)
    {
        // The "pack" prefix is compared case-insensitively; the file check is done again in
        // Convert.
        return value is string resource
            && !string.IsNullOrEmpty(resource)
            && (resource.StartsWith("pack", StringComparison.OrdinalIgnoreCase) || System.IO.File.Exists(resource));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    internal Func<bool> DesignModeProvider { get; set; } = () => DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject());
}
