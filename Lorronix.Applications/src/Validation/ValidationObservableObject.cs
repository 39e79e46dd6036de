/*
 * Base view-model that validates a property each time its change is announced and exposes the
 * errors through INotifyDataErrorInfo. The property name goes to Validate, and the resulting
 * FluentValidation messages, plus any extra messages, replace that property's entry in a Prism
 * ErrorsContainer, which then calls RaiseErrorsChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using FluentValidation.Results;
using Prism.Mvvm;

namespace Lorronix.Applications.Validation;

public abstract class ValidationObservableObject : ObservableObject, INotifyDataErrorInfo
{
    public bool? ShowErrors
    {
        // True only when the flag is true and errors exist; null and false both read as false.
        get => _showErrors.GetValueOrDefault() && HasErrors;
        set => SetProperty(ref _showErrors, value);
    }
    
    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    public bool HasErrors => _errorsContainer.HasErrors;

    private bool? _showErrors;

    private readonly ErrorsContainer<string> _errorsContainer;

    protected ValidationObservableObject() : base()
    {
        _errorsContainer = new ErrorsContainer<string>(RaiseErrorsChanged);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // Validation runs before listeners are notified, so handlers already see the new errors.
        // Setting ShowErrors also passes through here.
        ValidateProperty(e.PropertyName);
        base.OnPropertyChanged(e);
    }

    protected void ValidateProperty(string propertyName)
        => ValidateProperty(propertyName, []); 
    
    protected void ValidateProperty(string propertyName, IEnumerable<string> additionalErrors)
    {
        var combinedErrors = new List<string>();
        
        // The property's earlier errors are discarded and the list is rebuilt from a fresh
        // Validate call.
        combinedErrors.AddRange(this.GetErrors(propertyName));
        combinedErrors.AddRange(additionalErrors);
        
        _errorsContainer.SetErrors(propertyName, combinedErrors);
    }
    
    IEnumerable INotifyDataErrorInfo.GetErrors(string? propertyName)
        => _errorsContainer.GetErrors(propertyName);

    protected void RaiseErrorsChanged(string propertyName)
        => this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    
    private string[] GetErrors(string propertyName)
        => this.Validate(propertyName).Errors.Select(e => e.ErrorMessage).ToArray();

    protected abstract ValidationResult Validate(string propertyName);
}
