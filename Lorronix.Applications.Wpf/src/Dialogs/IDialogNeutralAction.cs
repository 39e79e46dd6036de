using System.Windows.Input;

namespace Lorronix.Applications.Wpf.Dialogs;

/// <summary>Interface that represents a dialog that provides additional neutral button which triggers a command.</summary>
public interface IDialogNeutralAction
{
    /// <summary>command executed when the neutral button is executed.</summary>
    public ICommand NeutralCommand { get; }
}
