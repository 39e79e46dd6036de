// Stand-in for Prism.Wpf (not served): the navigation contracts that views and view models take part in.
using Prism.Common;

namespace Prism.Regions;

public interface INavigationAware
{
    bool IsNavigationTarget(NavigationContext navigationContext);

    void OnNavigatedTo(NavigationContext navigationContext);

    void OnNavigatedFrom(NavigationContext navigationContext);
}

public class NavigationParameters : ParametersBase
{
}

public class NavigationContext(NavigationParameters? parameters)
{
    public NavigationParameters Parameters { get; } = parameters ?? new NavigationParameters();
}

public interface IRegionNavigationService
{
    IRegionNavigationJournal Journal { get; }

    bool RequestNavigate(string source, NavigationParameters? parameters);
}

public interface IRegionNavigationJournal
{
    bool CanGoBack { get; }

    void GoBack();
}

public interface IRegion
{
    IRegionNavigationService NavigationService { get; }

    /// <summary>Leaves the active view and empties the region and its journal.</summary>
    void RemoveAll();
}

public interface IRegionCollection
{
    IRegion this[string regionName] { get; }

    bool ContainsRegionWithName(string regionName);
}

public interface IRegionManager
{
    IRegionCollection Regions { get; }

    bool RequestNavigate(string regionName, string source);

    bool RequestNavigate(string regionName, string source, NavigationParameters? navigationParameters);
}
