using System.Windows;

namespace Lorronix.Library.Wpf;

/// <summary>
/// Reads resources from resource dictionaries.
/// </summary>
public static class ResourceUtility
{
    /// <summary>
    /// Loads the resource dictionary at the pack URI (for example
    /// "/Lorronix.Library.Wpf;component/Styles/MarkdownStyles.xaml") and returns its first style.
    /// </summary>
    public static Style GetStyleFromResource(string packUri)
    {
        var dictionary = new ResourceDictionary { Source = new Uri(packUri, UriKind.RelativeOrAbsolute) };

        return dictionary.Values.OfType<Style>().First();
    }
}
