namespace Lorronix.Applications.Wpf.Dialogs.Views;

/// <summary>
/// Message dialog ("MessageDialogViewName"): the text and up to three buttons of
/// DialogContentViewModel; a button without caption is hidden.
/// </summary>
public partial class DialogContent
{
    public DialogContent()
    {
        InitializeComponent();
    }
}
