namespace Lorronix.Applications.Configuration;

/// <summary>
/// Provides a service for showing the global configuration UI.
/// </summary>
public interface IConfigurationService
{
    /// <summary>
    /// Displays the global configuration dialog.
    /// </summary>
    void ShowGlobalConfigurationDialog();
}
