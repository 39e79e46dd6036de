using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Identity.UserSettings;

/// <summary>
/// Contains constant values used in the Lorronix.Library.Identity.UserSettings namespace.
/// </summary>
[ExcludeFromCodeCoverage]
public static class Constants
{
    /// <summary>
    /// Specifies the name of the configuration section for the current user identity options.
    /// </summary>
    public const string IdentityUserConfigurationSectionName = "IdentityUserConfiguration";

    /// <summary>
    /// Specifies the configuration name for the user name option.
    /// </summary>
    public const string UserName = "UserName";
    /// <summary>
    /// Specifies the name of the option that will be saved in the user settings file.
    /// </summary>
    public const string RememberUserName = "RememberUserName";
}
