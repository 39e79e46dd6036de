// Stand-in for Prism.Wpf (not served): a region over a ContentControl with its navigation journal. Views come from the container;
// a view (or its view model) that is INavigationAware is told when it is left and entered, and is reused when it says it is the target.
using System.Windows;
using System.Windows.Controls;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Regions;

internal sealed class Region(ContentControl host) : IRegion, IRegionNavigationService, IRegionNavigationJournal
{
    private readonly Stack<Entry> _backStack = new();
    private Entry? _current;

    public IRegionNavigationService NavigationService => this;

    public IRegionNavigationJournal Journal => this;

    public bool CanGoBack => _backStack.Count > 0;

    public bool RequestNavigate(string source, NavigationParameters? parameters) => host.Dispatcher.Invoke(() =>
    {
        var viewType = RegionManager.GetNavigationTarget(source);
        if (viewType is null)
        {
            return false;
        }

        var context = new NavigationContext(parameters);
        var candidates = _backStack.Select(e => e.View).Append(_current?.View);
        var view = candidates.FirstOrDefault(v => v?.GetType() == viewType && IsNavigationTarget(v, context)) ?? CreateView(viewType);

        Leave();
        if (_current is not null)
        {
            _backStack.Push(_current);
        }

        Enter(new Entry(view, context));
        return true;
    });

    public void GoBack() => host.Dispatcher.Invoke(() =>
    {
        if (_backStack.Count == 0)
        {
            return;
        }

        Leave();
        Enter(_backStack.Pop());
    });

    public void RemoveAll() => host.Dispatcher.Invoke(() =>
    {
        Leave();
        _current = null;
        _backStack.Clear();
        host.Content = null;
    });

    private void Leave()
    {
        if (_current is not null)
        {
            MvvmHelpers.ViewAndViewModelAction<INavigationAware>(_current.View, n => n.OnNavigatedFrom(_current.Context));
        }
    }

    private void Enter(Entry entry)
    {
        _current = entry;
        host.Content = entry.View;
        MvvmHelpers.ViewAndViewModelAction<INavigationAware>(entry.View, n => n.OnNavigatedTo(entry.Context));
    }

    private static bool IsNavigationTarget(object view, NavigationContext context)
    {
        var isTarget = true;
        MvvmHelpers.ViewAndViewModelAction<INavigationAware>(view, n => isTarget &= n.IsNavigationTarget(context));
        return isTarget;
    }

    private static FrameworkElement CreateView(Type viewType)
    {
        var view = (FrameworkElement)ContainerLocator.Container.Resolve(viewType);
        if (view.DataContext is null)
        {
            ViewModelLocator.AutoWire(view);
        }

        return view;
    }

    private sealed record Entry(FrameworkElement View, NavigationContext Context);
}
