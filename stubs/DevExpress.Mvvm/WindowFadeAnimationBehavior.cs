// Stand-in for DevExpressMvvm (not served): fades a window in when it is shown.
using System.Windows;
using System.Windows.Media.Animation;

namespace DevExpress.Mvvm.UI;

public static class WindowFadeAnimationBehavior
{
    public static readonly DependencyProperty EnableAnimationProperty = DependencyProperty.RegisterAttached(
        "EnableAnimation", typeof(bool), typeof(WindowFadeAnimationBehavior), new PropertyMetadata(false, OnEnableAnimationChanged));

    public static void SetEnableAnimation(Window window, bool value) => window.SetValue(EnableAnimationProperty, value);

    private static void OnEnableAnimationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Window window && e.NewValue is true)
        {
            window.Loaded += (_, _) => window.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300)));
        }
    }
}
