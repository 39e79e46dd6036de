namespace Lorronix.Applications.Wpf.Dialogs;

using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Services.Dialogs;
using System.Windows.Input;

/// <summary>
/// Base view model for MVVM dialogs
/// </summary>
[ExcludeFromCodeCoverage]
public abstract partial class DialogBaseViewModel : ObservableObject, IDialogAware, IDialogPositiveAction, IDialogNegativeAction, IDialogNeutralAction
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DialogBaseViewModel"/> class.
    /// </summary>
    protected DialogBaseViewModel()
    {
        // Cancel and No are distinct results, so the caller can tell the negative button from the
        // neutral button even though both only close the dialog.
        this.NegativeCommand = new RelayCommand(() => this.RaiseRequestClose(new DialogResult(ButtonResult.Cancel)));
        // No positive command is set here; the base leaves PositiveCommand null and each derived
        // dialog overrides it with its own action.
        this.NeutralCommand = new RelayCommand(() => this.RaiseRequestClose(new DialogResult(ButtonResult.No)));
    }

    /// <summary>
    /// Event to close specified dialog
    /// </summary>
    public event Action<IDialogResult> RequestClose = _ => { };

    /// <summary>
    /// Dialog icon
    /// </summary>
    [ObservableProperty]
    public partial string? Icon { get; set; }

    /// <summary>
    /// Dialog title
    /// </summary>
    [ObservableProperty]
    public partial string? Title { get; set; }

    /// <summary>
    /// Positive button
    /// </summary>
    [ObservableProperty]
    public partial string? PositiveButton { get; set; }

    /// <summary>
    /// Indicates if positive button is busy
    /// </summary>
    [ObservableProperty]
    public partial bool? PositiveButtonBusy { get; set; }

    /// <summary>
    /// Neutral button
    /// </summary>
    [ObservableProperty]
    public partial string? NeutralButton { get; set; }

    /// <summary>
    /// Indicates if neutral button is busy
    /// </summary>
    [ObservableProperty]
    public partial bool? NeutralButtonBusy { get; set; }

    /// <summary>
    /// Negative button
    /// </summary>
    [ObservableProperty]
    public partial string? NegativeButton { get; set; }

    /// <summary>
    /// Indicates if negative button is busy
    /// </summary>
    [ObservableProperty]
    public partial bool? NegativeButtonBusy { get; set; }

    /// <summary>
    /// Positive command
    /// </summary>
    public virtual ICommand? PositiveCommand { get; }

    /// <summary>
    /// Neutral command
    /// </summary>
    public virtual ICommand? NeutralCommand { get; }

    /// <summary>
    /// Negative command
    /// </summary>
    public virtual ICommand NegativeCommand { get; }

    /// <summary>
    /// Indicator if dialog is closeable
    /// </summary>
    [ObservableProperty]
    public partial bool? IsCloseable { get; set; }

    /// <inheritdoc/>
    public virtual bool CanCloseDialog() => true;

    /// <inheritdoc/>
    public abstract void OnDialogClosed();

    /// <inheritdoc/>
    public abstract void OnDialogOpened(IDialogParameters parameters);

    /// <summary>
    /// Raises the request close event
    /// </summary>
    /// <param name="dialogResult">Dialog result</param>
    protected void RaiseRequestClose(IDialogResult dialogResult) =>
        this.RequestClose.Invoke(dialogResult);
}
