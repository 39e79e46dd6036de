/*
 * Shows a message with an optional icon and up to three button labels, all read from the dialog
 * parameters. The positive command closes with OK, and the inherited neutral and negative commands
 * close with No and Cancel. OnDialogClosed does nothing.
 */
namespace Lorronix.Applications.Wpf.Dialogs.ViewModels;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Services.Dialogs;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

/// <summary>
/// Dialog content view model
/// </summary>
[ExcludeFromCodeCoverage]
public partial class DialogContentViewModel : DialogBaseViewModel
{
    /// <summary>
    /// Text
    /// </summary>
    [ObservableProperty]
    public partial string? Text { get; set; }

    /// <inheritdoc/>
    public override ICommand PositiveCommand => new RelayCommand(() => this.RaiseRequestClose(new DialogResult(ButtonResult.OK)));

    /// <inheritdoc/>
    public override void OnDialogClosed()
    {
    }

    /// <inheritdoc/>
    public override void OnDialogOpened(IDialogParameters parameters)
    {
        this.Icon = parameters.ContainsKey("Icon") ? $"pack://application:,,,/src/images/{parameters.GetValue<string>("Icon")}" : string.Empty;
        this.Title = parameters.GetValue<string>("Title");
        this.Text = parameters.GetValue<string>("Message");
        this.PositiveButton = parameters.GetValue<string>("PositiveButtonId");
        this.NeutralButton = parameters.GetValue<string>("NeutralButtonId");
        this.NegativeButton = parameters.GetValue<string>("NegativeButtonId");
    }
}
