using System.Diagnostics.CodeAnalysis;
using Lorronix.Applications.Wpf.Downloads.ViewModels;

namespace Lorronix.Applications.Wpf.Downloads.ViewModels.Design;

/// <summary>
/// Exposes downloads menu related information.
/// </summary>
/// <remarks>
/// Expected to be used with design time scenarios only.
/// </remarks>
[ExcludeFromCodeCoverage]
public class DesignDownloadsMenuViewModel : DownloadsMenuViewModel
{
    /// <summary>
    /// Initializes a new instance of <see cref="DesignDownloadsMenuViewModel" />.
    /// </summary>
    public DesignDownloadsMenuViewModel() : base(null!, null!)
    {
        // Sample count so the badge shows in the designer.
        DownloadsCount = 5;
    }
}
