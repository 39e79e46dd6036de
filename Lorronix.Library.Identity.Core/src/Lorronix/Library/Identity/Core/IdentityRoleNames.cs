using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Identity.Core;

/// <summary>
/// Defines constants for identity-related role names.
/// </summary>
[ExcludeFromCodeCoverage]
public static class IdentityRoleNames
{
    /// <summary>
    /// The role for accessing the administration content management features.
    /// </summary>
    public const string AdminContentManager = "lorronix-admin-content-manager";

    /// <summary>
    /// The role for accessing the administration licenses management features.
    /// </summary>
    public const string AdminLicensesManager = "lorronix-admin-licenses-manager";

    /// <summary>
    /// The role for accessing the administrative session management features.
    /// </summary>
    public const string AdminSessionsManager = "lorronix-admin-sessions-manager";

    /// <summary>
    /// The role for accessing the content management features.
    /// </summary>
    public const string ContentManager = "lorronix-content-manager";

    /// <summary>
    /// The role for administering an organization.
    /// </summary>
    public const string OrganizationAdministrator = "lorronix-org-administrator";

    /// <summary>
    /// The role for accessing the user management features.
    /// </summary>
    public const string UsersManager = "lorronix-users-manager";
}
