namespace Lorronix.Library.Wpf.Control;

/// <summary>
/// Minimize, maximize/restore and close buttons for a window without system chrome. They bind to
/// MinimizeCommand, ChangeStateCommand and ExitCommand of the inherited DataContext.
/// </summary>
public partial class WindowControls
{
    public WindowControls()
    {
        InitializeComponent();
    }
}
