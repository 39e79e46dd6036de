using System.Windows.Input;

namespace Lorronix.Applications.Wpf.Dialogs;

/// <summary>Interface that represents a dialog that provides additional positive button which triggers a command.</summary>
public interface IDialogPositiveAction
{
    /// <summary>command executed when the positive button is executed.</summary>
    public ICommand PositiveCommand { get; }
}
