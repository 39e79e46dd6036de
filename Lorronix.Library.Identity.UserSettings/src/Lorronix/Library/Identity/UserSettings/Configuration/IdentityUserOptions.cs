namespace Lorronix.Library.Identity.UserSettings.Configuration;

/// <summary>
/// Represents the configuration options for identity user settings.
/// </summary>
public class IdentityUserOptions
{
    /// <summary>
    /// Gets or sets a value indicating whether to remember the user name.
    /// </summary>
    public bool? RememberUserName { get; set; }
    
    /// <summary>
    /// Gets or sets the user name value.
    /// </summary>
    public string? UserName { get; set; }
}
