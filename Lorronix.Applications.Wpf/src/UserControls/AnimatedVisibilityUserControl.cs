/*
 * Abstract user control base adding one bindable Visibility property, AnimatedVisibility, kept
 * apart from the built-in Visibility.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Lorronix.Applications.Wpf.UserControls;

[ExcludeFromCodeCoverage]
public abstract class AnimatedVisibilityUserControl : UserControl
{
    /// <summary>
    /// Defaults to Collapsed; nothing here applies it to the control's real visibility.
    /// </summary>
    public static readonly DependencyProperty AnimatedVisibilityProperty =
        DependencyProperty.Register(nameof(AnimatedVisibility), typeof(Visibility),
            typeof(AnimatedVisibilityUserControl), new PropertyMetadata(Visibility.Collapsed));

    public Visibility AnimatedVisibility
    {
        get => (Visibility)GetValue(AnimatedVisibilityProperty);
        set => SetValue(AnimatedVisibilityProperty, value);
    }
}
