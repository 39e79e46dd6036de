/*
 * Drives a dialog that collects a session identifier and closes with it on confirmation. Opening
 * sets localized texts and resets the identifier. Each identifier change re-evaluates whether Join
 * can run, which depends on the base's error state, and validation checks only the named property.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using Microsoft.Extensions.Localization;
using Prism.Services.Dialogs;
using System.Windows.Input;
using Lorronix.Applications.Wpf.Dialogs;

namespace Lorronix.Applications.Wpf.ViewModels;

[ExcludeFromCodeCoverage]
public partial class JoinSessionDialogViewModel : ValidationDialogBaseViewModel
{
    private readonly IStringLocalizer _stringLocalizer;
    private readonly IValidator<JoinSessionDialogViewModel>? _validator;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(JoinCommand))]
    public partial string? SessionIdentifier { get; set; }
    public override ICommand? PositiveCommand => JoinCommand;

    public JoinSessionDialogViewModel(
        IStringLocalizer stringLocalizer,
        IValidator<JoinSessionDialogViewModel>? validator)
    {
        _stringLocalizer = stringLocalizer;
        _validator = validator;
    }

    /// <summary>
    /// No cleanup is needed; the state is reset on the next open.
    /// </summary>
    public override void OnDialogClosed()
    {
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        Title = _stringLocalizer.GetString("Sessions_JoinSessionTitle");
        NegativeButton = _stringLocalizer.GetString("General_Close");
        // Resetting to empty raises a change, so Join's enabled state is re-evaluated for this
        // opening.
        SessionIdentifier = string.Empty;
        IsCloseable = true;
    }

    private bool CanJoin() => !HasErrors;

    [RelayCommand(CanExecute = nameof(CanJoin))]
    public void Join()
    {
        // The identifier is returned under the "JoinSessionIdentifier" key, with OK as the result.
        RaiseRequestClose(new DialogResult(
            ButtonResult.OK,
            new DialogParameters { { "JoinSessionIdentifier", SessionIdentifier } }
        ));
    }

    protected override FluentValidation.Results.ValidationResult Validate(string propertyName)
    {
        // Without a validator the result is empty and thus valid for every property.
        if (_validator is null)
        {
            return new FluentValidation.Results.ValidationResult();
        }
        return _validator.Validate(
            this,
            options =>
            {
                options.IncludeProperties(propertyName);
            }
        );
    }
}
