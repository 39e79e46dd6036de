namespace Lorronix.Applications.Wpf.Dialogs;

using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Services.Dialogs;
using System.Windows.Input;
using Lorronix.Applications.Validation;

/// <summary>
/// Base view model for MVVM dialogs
/// </summary>
[ExcludeFromCodeCoverage]
public abstract partial class ValidationDialogBaseViewModel : ValidationObservableObject, IDialogAware, IDialogPositiveAction, IDialogNegativeAction, IDialogNeutralAction
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ValidationDialogBaseViewModel"/> class.
    /// </summary>
    protected ValidationDialogBaseViewModel() =>
        this.NegativeCommand = new RelayCommand(() => this.RaiseRequestClose(new DialogResult(ButtonResult.Cancel)));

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
