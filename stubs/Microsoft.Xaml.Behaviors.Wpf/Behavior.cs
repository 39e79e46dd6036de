// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served): a behaviour attached to one element, bindable (Freezable gives it the element's context).
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

public abstract class Behavior : Freezable, IAttachedObject
{
    public DependencyObject? AssociatedObject { get; private set; }

    public void Attach(DependencyObject dependencyObject)
    {
        AssociatedObject = dependencyObject;
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        AssociatedObject = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected new T AssociatedObject => (T)base.AssociatedObject!;
}
