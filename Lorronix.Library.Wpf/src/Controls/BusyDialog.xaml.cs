namespace Lorronix.Library.Wpf.Controls;

/// <summary>
/// Overlay shown in the busy region: an indeterminate progress bar and the text of its
/// BusyDialogViewModel.
/// </summary>
public partial class BusyDialog
{
    public BusyDialog()
    {
        InitializeComponent();
    }
}
