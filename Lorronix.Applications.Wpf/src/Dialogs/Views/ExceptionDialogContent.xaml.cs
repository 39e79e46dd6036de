namespace Lorronix.Applications.Wpf.Dialogs.Views;

/// <summary>
/// Unhandled-exception dialog: the error message of ExceptionDialogContentViewModel with its copy
/// and exit commands.
/// </summary>
public partial class ExceptionDialogContent
{
    public ExceptionDialogContent()
    {
        InitializeComponent();
    }
}
