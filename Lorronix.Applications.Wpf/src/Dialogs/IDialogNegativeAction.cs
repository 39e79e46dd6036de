using System.Windows.Input;

namespace Lorronix.Applications.Wpf.Dialogs;

/// <summary>Interface that represents a dialog that provides additional negative button which triggers a command.</summary>
public interface IDialogNegativeAction
{
    /// <summary>command executed when the negative button is executed.</summary>
    public ICommand NegativeCommand { get; }
}
