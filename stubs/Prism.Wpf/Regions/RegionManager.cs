// Stand-in for Prism.Wpf (not served): named regions declared in XAML (RegionManager.RegionName on a ContentControl) and navigation into them.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions;

public class RegionManager : IRegionManager, IRegionCollection
{
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

    private static readonly Dictionary<string, Type> _navigationTargets = new(StringComparer.Ordinal);
    private readonly Dictionary<string, Region> _regions = new(StringComparer.Ordinal);

    public static string? GetRegionName(DependencyObject obj) => (string?)obj.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject obj, string? value) => obj.SetValue(RegionNameProperty, value);

    public IRegionCollection Regions => this;

    public IRegion this[string regionName]
    {
        get
        {
            lock (_regions)
            {
                return _regions[regionName];
            }
        }
    }

    public bool ContainsRegionWithName(string regionName)
    {
        lock (_regions)
        {
            return _regions.ContainsKey(regionName);
        }
    }

    public bool RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

    public bool RequestNavigate(string regionName, string source, NavigationParameters? navigationParameters) =>
        ContainsRegionWithName(regionName) && this[regionName].NavigationService.RequestNavigate(source, navigationParameters);

    internal static void RegisterNavigationTarget(string name, Type viewType)
    {
        lock (_navigationTargets)
        {
            _navigationTargets[name] = viewType;
        }
    }

    internal static Type? GetNavigationTarget(string name)
    {
        lock (_navigationTargets)
        {
            return _navigationTargets.GetValueOrDefault(name);
        }
    }

    private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is string name && d is ContentControl host && !DesignerProperties.GetIsInDesignMode(d)
            && ContainerLocator.Container.Resolve<IRegionManager>() is RegionManager regionManager)
        {
            lock (regionManager._regions)
            {
                regionManager._regions[name] = new Region(host);
            }
        }
    }
}
