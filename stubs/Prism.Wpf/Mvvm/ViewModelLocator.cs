// Stand-in for Prism.Wpf (not served): gives a view its view model, registered explicitly or found by the Views -> ViewModels naming convention.
using System.Collections.Concurrent;
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm;

public static class ViewModelLocator
{
    public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
        "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, OnAutoWireViewModelChanged));

    public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

    public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

    private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is true && d is FrameworkElement view)
        {
            AutoWire(view);
        }
    }

    internal static void AutoWire(FrameworkElement view)
    {
        var viewModelType = ViewModelLocationProvider.GetViewModelType(view.GetType());
        if (viewModelType is not null)
        {
            view.DataContext = ContainerLocator.Container.Resolve(viewModelType);
        }
    }
}

public static class ViewModelLocationProvider
{
    private static readonly ConcurrentDictionary<Type, Type> _registrations = new();

    public static void Register(Type viewType, Type viewModelType) => _registrations[viewType] = viewModelType;

    /// <summary>"A.Views.Sessions" gives "A.ViewModels.SessionsViewModel"; a name ending in "View" gets "Model" appended.</summary>
    public static Type? GetViewModelType(Type viewType)
    {
        if (_registrations.TryGetValue(viewType, out var registered))
        {
            return registered;
        }

        var name = viewType.FullName!.Replace(".Views.", ".ViewModels.", StringComparison.Ordinal);
        name += name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
        return viewType.Assembly.GetType(name);
    }
}
