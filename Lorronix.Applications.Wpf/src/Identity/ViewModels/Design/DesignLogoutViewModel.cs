using System.Diagnostics.CodeAnalysis;
using Lorronix.Applications.Wpf.Identity.ViewModels;

namespace Lorronix.Applications.Wpf.Identity.ViewModels.Design;

/// <summary>
/// Exposes properties for logout related information.
/// </summary>
/// <remarks>
/// Expected to be used with design time scenarios only.
/// </remarks>
[ExcludeFromCodeCoverage]
public class DesignLogoutViewModel : LogoutViewModel
{
    /// <summary>
    /// Initializes a new instance of <see cref="DesignLogoutViewModel" />.
    /// </summary>
    public DesignLogoutViewModel() : base(null!, null!, null!, null!, null!, null!, null!, null!)
    {
        // Shows the logout view in its in-progress state in the designer.
        IsDoingLogout = true;
    }
}
