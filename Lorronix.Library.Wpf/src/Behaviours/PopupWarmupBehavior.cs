using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace Lorronix.Library.Wpf.Behaviours;

/// <summary>
/// Opens the popup once, invisibly, when it is loaded, so that its child is created before the user
/// first opens it. Subclasses report when the child has finished loading by calling
/// OnWarmupComplete, which closes the popup again and makes the child visible.
/// </summary>
public abstract class PopupWarmupBehavior : Behavior<Popup>
{
    private double _childOpacity;

    protected override void OnAttached() => AssociatedObject.Loaded += OnLoaded;

    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= OnLoaded;
        UnsubscribeToChildLoadedEvent();
    }

    protected abstract void SubscribeToChildLoadedEvent();

    protected abstract void UnsubscribeToChildLoadedEvent();

    protected void OnWarmupComplete()
    {
        UnsubscribeToChildLoadedEvent();
        AssociatedObject.IsOpen = false;
        AssociatedObject.Child.Opacity = _childOpacity;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        AssociatedObject.Loaded -= OnLoaded;
        if (AssociatedObject.IsOpen || AssociatedObject.Child is null)
        {
            return;
        }

        SubscribeToChildLoadedEvent();
        _childOpacity = AssociatedObject.Child.Opacity;
        AssociatedObject.Child.Opacity = 0;
        AssociatedObject.IsOpen = true;
    }
}
