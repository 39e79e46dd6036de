/*
 * Fixed sample data for a dialog window at design time: a title, text, three button captions with
 * commands that do nothing, and a busy positive button.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

using CommunityToolkit.Mvvm.Input;

namespace Lorronix.Library.Wpf.Dialogs.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignDialogWindowViewModel
{
    public string Icon { get; }
    public string Title { get; }
    public string Text { get; }
    public ICommand PositiveCommand { get; }
    public string PositiveButton { get; }
    /// <summary>
    /// Nullable busy flags; only the positive one is set here, and the others stay null.
    /// </summary>
    public bool? PositiveButtonBusy { get; }
    public ICommand NeutralCommand { get; }
    public string NeutralButton { get; }
    public bool? NeutralButtonBusy { get; }
    public ICommand NegativeCommand { get; }
    public string NegativeButton { get; }
    public bool? NegativeButtonBusy { get; }


    public DesignDialogWindowViewModel()
    {
        // An empty icon string is used.
        Icon = string.Empty;
        Title = "Test Title";
        Text = "Test Text";
        PositiveButton = "Test positive";
        NeutralButton = "Test neutral";
        NegativeButton = "Test negative";
        PositiveButtonBusy = true;
        PositiveCommand = new RelayCommand(() => { });
        NeutralCommand = new RelayCommand(() => { });
        NegativeCommand = new RelayCommand(() => { });
    }
}
