/*
 * Opens the global configuration dialog.
 */
namespace Lorronix.Applications.Configuration;

public interface IConfigurationService
{
    void ShowGlobalConfigurationDialog();
}
