namespace Lorronix.Applications.Wpf.ViewModels;

/// <summary>Options available when filtering the applications list.</summary>
public enum ApplicationsFilter
{
    /// <summary>All available applications are displayed.</summary>
    All = 0,

    /// <summary>Only applications that have been downloaded are displayed.</summary>
    Downloaded = 0x0001,

    /// <summary>Only applications that have not been downloaded yet are displayed.</summary>
    NotDownloaded = 0x0002
}

/// <summary>Options available when filtering the session applications list.</summary>
public enum SessionApplicationsFilter
{
    /// <summary>All available applications are displayed.</summary>
    All,

    /// <summary>Only applications that have been downloaded are displayed.</summary>
    Downloaded,

    /// <summary>Only applications that have not been downloaded yet are displayed.</summary>
    NotDownloaded,

    /// <summary>Only applications that have been recently used are displayed.</summary>
    RecentlyUsed
}
