namespace Lorronix.Applications.Wpf.Dialogs.Views;

/// <summary>
/// Global configuration dialog: every configuration group with its name/value items, and the copy
/// and close buttons of ConfigurationDialogContentViewModel.
/// </summary>
public partial class ConfigurationDialogContent
{
    public ConfigurationDialogContent()
    {
        InitializeComponent();
    }
}
