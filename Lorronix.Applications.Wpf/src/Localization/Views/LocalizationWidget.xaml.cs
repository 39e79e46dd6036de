/*
 * Code-behind for a widget whose host can set the combo box style and separator brush through two
 * bindable dependency properties; the constructor loads the markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorronix.Applications.Wpf.Localization.Views;

[ExcludeFromCodeCoverage]
public partial class LocalizationWidget
{
    public Style? ComboBoxStyle
    {
        get => (Style?)GetValue(ComboBoxStyleProperty);
        set => SetValue(ComboBoxStyleProperty, value);
    }

    public Brush? SeparatorForeground
    {
        get => (Brush?)GetValue(SeparatorForegroundProperty);
        set => SetValue(SeparatorForegroundProperty, value);
    }

    /// <summary>
    /// The registered name must match the CLR property so XAML bindings and styles find it; the
    /// null default means nothing is set until the host assigns a value.
    /// </summary>
    public static readonly DependencyProperty ComboBoxStyleProperty =
        DependencyProperty.Register(
            "ComboBoxStyle",
            typeof(Style),
            typeof(LocalizationWidget),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty SeparatorForegroundProperty =
        DependencyProperty.Register(
            "SeparatorForeground",
            typeof(Brush),
            typeof(LocalizationWidget),
            new PropertyMetadata(null)
        );

    public LocalizationWidget()
    {
        InitializeComponent();
    }
}
