using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Wpf.Identity.ViewModels.Design;

/// <summary>
/// Exposes properties for identity menu related information.
/// </summary>
/// <remarks>
/// Expected to be used with design time scenarios only.
/// </remarks>
[ExcludeFromCodeCoverage]
public class DesignIdentityMenuViewModel : IdentityMenuViewModel
{
    /// <summary>
    /// Initializes a new instance of <see cref="DesignIdentityMenuViewModel" />.
    /// </summary>
    public DesignIdentityMenuViewModel() : base(null!, null!, null!, null!, null!, null!, null!, null!, null!)
    {
        // Sample values so the menu shows its logged-in state in the designer.
        IsIdentityLoggedIn = true;
        IsContentLoggedIn = true;
        UserInitials = "EV";
    }
}
