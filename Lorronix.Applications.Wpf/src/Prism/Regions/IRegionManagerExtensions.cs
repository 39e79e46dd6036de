namespace Prism.Regions;

/// <summary>
/// The <see cref="IRegionManager"/> extensions.
/// </summary>
public static class IRegionManagerExtensions
{
    /// <summary>
    /// Navigates the region back to its previous view; with no previous view the region is emptied.
    /// Returns whether there was a view to go back to.
    /// </summary>
    public static bool TryToGoBack(this IRegionManager regionManager, string regionName)
    {
        var region = regionManager.Regions[regionName];
        if (region.NavigationService.Journal.CanGoBack)
        {
            region.NavigationService.Journal.GoBack();
            return true;
        }

        region.RemoveAll();
        return false;
    }
}
