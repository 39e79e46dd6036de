// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served): the attached Interaction.Triggers collection.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors;

public static class Interaction
{
    private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
        "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

    /// <summary>
    /// Only triggers are offered here, while the library's Interaction also has GetBehaviors.
    /// </summary>
    public static TriggerCollection GetTriggers(DependencyObject obj) => GetOrCreate<TriggerCollection>(obj, TriggersProperty);

    private static T GetOrCreate<T>(DependencyObject obj, DependencyProperty property) where T : Freezable, IAttachedObject, new()
    {
        if (obj.GetValue(property) is not T collection)
        {
            collection = new T();
            collection.Attach(obj);
            obj.SetValue(property, collection);
        }

        return collection;
    }
}

public interface IAttachedObject
{
    DependencyObject? AssociatedObject { get; }

    void Attach(DependencyObject dependencyObject);

    void Detach();
}

/// <summary>Items are attached to the collection's object as they are added and detached as they are removed.</summary>
public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
{
    protected AttachableCollection() => ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;

    public DependencyObject? AssociatedObject { get; private set; }

    /// <summary>
    /// Attaching again just moves the collection to the new object, whereas the library throws
    /// InvalidOperationException when a collection already attached to one object is attached to
    /// another.
    /// </summary>
    public void Attach(DependencyObject dependencyObject)
    {
        AssociatedObject = dependencyObject;
        foreach (var item in this)
        {
            item.Attach(dependencyObject);
        }
    }

    public void Detach()
    {
        foreach (var item in this)
        {
            item.Detach();
        }

        AssociatedObject = null;
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (var item in e.OldItems?.OfType<T>() ?? [])
        {
            item.Detach();
        }

        if (AssociatedObject is not null)
        {
            foreach (var item in e.NewItems?.OfType<T>() ?? [])
            {
                item.Attach(AssociatedObject);
            }
        }
    }
}

public sealed class TriggerCollection : AttachableCollection<TriggerBase>
{
    protected override Freezable CreateInstanceCore() => new TriggerCollection();
}

public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
{
    protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
}
