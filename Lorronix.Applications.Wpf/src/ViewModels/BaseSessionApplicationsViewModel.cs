/*
 * Base view model that turns the provider's applications into one view model each for the derived
 * class's environment, marks the ones found in the run history as recently used, sorts them, and
 * shows a searched and filtered subset. _originalApplications holds the full sorted list and
 * Applications is the bound subset rebuilt from it by ApplyApplicationsFilter. Loading,
 * downloading and updating all use the token of _cts through the null-forgiving operator, so
 * SetCancellationTokenSource has to be called first. HandleApplicationUpdates asks the user
 * through a dialog before downloading or updating one application, and DisposeAsync disposes every
 * loaded view model.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Lorronix.Applications.Application;
using Lorronix.Applications.Provider;
using ApplicationData = Lorronix.Applications.Provider.ApplicationData;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Library.Dialogs;
using Prism.Services.Dialogs;

using System.Linq;

namespace Lorronix.Applications.Wpf.ViewModels;

[ExcludeFromCodeCoverage]
public abstract partial class BaseSessionApplicationsViewModel<TSessionApplicationViewModel>
    : ObservableObject, IAsyncDisposable where TSessionApplicationViewModel : SessionApplicationViewModel
{
    private readonly IApplicationHistoryService _applicationHistoryService;
    private readonly IApplicationProvider _applicationProvider;
    private readonly IBusyDialogService _busyDialogService;
    private readonly IDialogService _dialogService;
    private readonly IServiceProvider _serviceProvider;
    private readonly IStringLocalizer _stringLocalizer;
    
    /// <summary>
    /// Null until SetCancellationTokenSource runs. Its token is passed to the provider refresh, to
    /// SetApplicationData and to Download or Update.
    /// </summary>
    private CancellationTokenSource? _cts;
    
    [ObservableProperty]
    private bool _hasAnyApplication;
    
    [ObservableProperty]
    private bool _isLoadingApplications;
    
    [ObservableProperty]
    private SessionApplicationsFilter _applicationsFilter;
    
    [ObservableProperty]
    private string? _currentQuery;
    
    [ObservableProperty]
    private TSessionApplicationViewModel? _selectedApplication;
    
    [ObservableProperty]
    private bool _selectedApplicationInformationVisible;
    
    /// <summary>
    /// The bound, filtered view. ApplyApplicationsFilter clears and refills this same instance
    /// rather than replacing it.
    /// </summary>
    public ObservableCollection<TSessionApplicationViewModel> Applications { get; set; } = [];
    /// <summary>
    /// Replaced with a new sorted collection on every successful load, so AllApplications returns
    /// whichever instance is current when it is read.
    /// </summary>
    private ObservableCollection<TSessionApplicationViewModel> _originalApplications = [];
    public IEnumerable<TSessionApplicationViewModel> AllApplications => _originalApplications;
    
    /// <summary>
    /// Selects which run-history entries count toward IsRecentlyUsed.
    /// </summary>
    protected abstract ApplicationEnvironments Environment { get; }
    
    protected BaseSessionApplicationsViewModel(
        IApplicationHistoryService applicationHistoryService,
        IApplicationProvider applicationProvider,
        IBusyDialogService busyDialogService,
        IDialogService dialogService,
        IServiceProvider serviceProvider,
        IStringLocalizer stringLocalizer)
    {
        _applicationProvider = applicationProvider;
        _busyDialogService = busyDialogService;
        _dialogService = dialogService;
        _serviceProvider = serviceProvider;
        _stringLocalizer = stringLocalizer;
        _applicationHistoryService = applicationHistoryService;
    }
    
    public void SetCancellationTokenSource(CancellationTokenSource cts)
    {
        _cts = cts;
    }

    /// <summary>
    /// An empty query turns off the name search, so the rebuild shows every loaded application.
    /// </summary>
    public void ClearFilters()
    {
        ApplicationsFilter = SessionApplicationsFilter.All;
        CurrentQuery = string.Empty;
        SearchApplication();
    }

    public async Task<Result<bool>> HandleApplicationUpdates(
        string identifier, 
        string downloadContentTextIdentifier, 
        string updateContentTextIdentifier, 
        bool updateCanBeSkipped)
    {
        // Lookup is case-sensitive and runs against the full list of loaded applications, so the
        // current query or filter does not hide an application from it.
        TSessionApplicationViewModel? application = 
            _originalApplications.FirstOrDefault(
                a => a.Identifier.Equals(identifier, StringComparison.Ordinal));
        
        // An unknown identifier fails with a localized message that includes the identifier, and
        // no dialog is shown.
        if (application is null)
        {
            return Result.Fail(_stringLocalizer.GetString("Application_ApplicationNotFoundError", identifier));
        }

        return await HandleApplicationUpdates(
            application, 
            downloadContentTextIdentifier,
            updateContentTextIdentifier, 
            updateCanBeSkipped);
    }
    
    /// <summary>
    /// Ok(true) means the caller may go on: the application is already updated, has nothing to
    /// download, the update was skipped, or the download or update succeeded. Ok(false) means the
    /// user cancelled, and Fail carries the download or update errors.
    /// </summary>
    public async Task<Result<bool>> HandleApplicationUpdates(
        TSessionApplicationViewModel applicationViewModel, 
        string downloadContentTextIdentifier, 
        string updateContentTextIdentifier,
        bool updateCanBeSkipped)
    {
        if (applicationViewModel.IsUpdated)
            return Result.Ok(true);
        
        if (applicationViewModel.IsDownloadAvailable is false)
            return Result.Ok(true);
        
        ButtonResult dialogResult = await ShowDownloadOrUpdateConfirmation(
            applicationViewModel, 
            downloadContentTextIdentifier, 
            updateContentTextIdentifier, 
            updateCanBeSkipped);
       
        // Any result other than Cancel or No, including the default Yes, goes on to the download
        // or update below.
        if (dialogResult is ButtonResult.Cancel)
            return Result.Ok(false);
        
        if (dialogResult is ButtonResult.No)
            return Result.Ok(true);
        
        // An application that is not yet downloaded is downloaded. Otherwise it is updated,
        // because it is downloaded but IsUpdated was false.
        ResultBase downloadResult = applicationViewModel.IsDownloaded is false
            ? await applicationViewModel.Download(false, _cts!.Token)
            : await applicationViewModel.Update(false, _cts!.Token);
        
        return downloadResult.IsSuccess
            ? Result.Ok(true)
            : Result.Fail(downloadResult.Errors);
    }
    
    /// <summary>
    /// Picks one of three dialogs. The caller's content text key is formatted with CloudFileSize,
    /// and the dialog callback writes its button into the captured local.
    /// </summary>
    async Task<ButtonResult> ShowDownloadOrUpdateConfirmation(
        TSessionApplicationViewModel applicationViewModel, 
        string downloadContentTextIdentifier, 
        string updateContentTextIdentifier, 
        bool updateCanBeSkipped)
    {
        // If the dialog finishes without invoking its callback, this Yes stays and the caller goes
        // on to download or update.
        ButtonResult dialogButtonResult = ButtonResult.Yes;

        if (applicationViewModel.IsDownloaded is false)
        {
            // File not downloaded, allow user to download or cancel action
             await _dialogService.ShowPositiveNegativeDialog(
                _stringLocalizer.GetString("Sessions_SessionApplicationNotDownloadedTitle"), 
                _stringLocalizer.GetString(downloadContentTextIdentifier, applicationViewModel.CloudFileSize), 
                _stringLocalizer.GetString("Sessions_SessionApplicationDownload"), 
                _stringLocalizer.GetString("General_Cancel"), 
                dialogResult => dialogButtonResult = dialogResult.Result);
        }
        else if (updateCanBeSkipped)
        {
             // This is the only dialog with a third, skip option, and it appears only for a
             // downloaded but outdated application when skipping is allowed.
             await _dialogService.ShowPositiveNeutralNegativeDialog(
                _stringLocalizer.GetString("Sessions_SessionApplicationNotUpdatedTitle"), 
                _stringLocalizer.GetString(updateContentTextIdentifier, applicationViewModel.CloudFileSize), 
                _stringLocalizer.GetString("Sessions_SessionApplicationUpdate"), 
                _stringLocalizer.GetString("Sessions_SessionApplicationSkipUpdate"),
                _stringLocalizer.GetString("General_Cancel"), 
                dialogResult => dialogButtonResult = dialogResult.Result);
        }
        else
        {
            // File not updated, allow user to update or cancel action
             await _dialogService.ShowPositiveNegativeDialog(
                _stringLocalizer.GetString("Sessions_SessionApplicationNotUpdatedTitle"), 
                _stringLocalizer.GetString(updateContentTextIdentifier, applicationViewModel.CloudFileSize), 
                _stringLocalizer.GetString("Sessions_SessionApplicationUpdate"), 
                _stringLocalizer.GetString("General_Cancel"), 
                dialogResult => dialogButtonResult = dialogResult.Result);
        }

        return dialogButtonResult;
    }
    
    [RelayCommand]
    public void ShowApplicationInformation(TSessionApplicationViewModel? applicationViewModel)
    {
        // A null argument is accepted, and the panel still becomes visible.
        SelectedApplication = applicationViewModel;
        SelectedApplicationInformationVisible = true;
    }
    
    [RelayCommand]
    public void HideApplicationInformation()
    {
        // SelectedApplication is kept, so showing the panel again without a new selection shows
        // the same application.
        SelectedApplicationInformationVisible = false;
    }

    [RelayCommand]
    private void SearchApplication()
    {
        ApplyApplicationsFilter();
    }

    [RelayCommand]
    private void ApplyApplicationsFilter()
    {
        IEnumerable<TSessionApplicationViewModel> applications;
        
        // The query matches any part of Name regardless of case. For example, "cal" matches
        // "Calculator". While a query is set, entries with a null or empty name are left out.
        if (!string.IsNullOrEmpty(CurrentQuery))
        {
            applications = _originalApplications
                .Where(
                    e => !string.IsNullOrEmpty(e.Name) && 
                         e.Name.Contains(CurrentQuery, StringComparison.OrdinalIgnoreCase))
                .ToArray();
        }
        else
        {
            // Takes a copy so the filtering below never works on the source collection directly.
            applications = [.._originalApplications.ToArray()];
        }
        
        // The filter holds a single value, so at most one of these branches applies. Any other
        // value, such as All, leaves the list unfiltered. The Where calls are lazy and run when
        // AddRange enumerates them.
        if (ApplicationsFilter is SessionApplicationsFilter.Downloaded)
        {
            applications = applications.Where(r => r.IsDownloaded);
        }
        else if (ApplicationsFilter is SessionApplicationsFilter.NotDownloaded)
        {
            applications = applications.Where(r => r.IsDownloaded is false);
        }
        
        if (ApplicationsFilter is SessionApplicationsFilter.RecentlyUsed)
        {
            applications = applications.Where(r => r.IsRecentlyUsed);
        }
        
        Applications.Clear();
        Applications.AddRange(applications);
    }

    [RelayCommand]
    private async Task UpdateApplicationList()
    {
        // The command always refreshes the provider, even when it already holds applications.
        await UpdateApplications(true);
    }

    public async Task UpdateApplications()
    {
        // Refreshes only when the provider's list is null or empty. For example, with a null list,
        // null?.Any() is null, "is not true" gives true, and the provider is refreshed. Otherwise
        // the view models are rebuilt from the cached data.
        await UpdateApplications(_applicationProvider.Applications?.Any() is not true);
    }

    private async Task UpdateApplications(bool refreshProvider)
    {
        // When cancellation was already requested, nothing runs and IsLoadingApplications is left
        // unchanged.
        if (_cts!.IsCancellationRequested)
            return;
        
        // A cancellation at any await ends the load quietly. _originalApplications then keeps only
        // the entries added so far, and neither HasAnyApplication nor Applications is recomputed.
        try
        {
            IsLoadingApplications = true;
            // Applications still shows the previous entries until ApplyApplicationsFilter runs at
            // the end.
            _originalApplications.Clear();

            if (refreshProvider)
            {
                // The busy dialog appears only around a provider refresh, and the finally block
                // closes it.
                _busyDialogService.ShowBusyDialog();
                
                await _applicationProvider.Update(_cts.Token);
            }

            // The run history is read once per load and checked for every application below.
            IEnumerable<ApplicationHistoryData> runningApplications = 
                _applicationHistoryService.GetRanApplications(Environment);

            foreach (ApplicationData application in _applicationProvider.Applications!)
            {
                // Each application gets a new view model from the container, and each is filled by
                // an awaited SetApplicationData in turn.
                TSessionApplicationViewModel applicationViewModel = 
                    _serviceProvider.GetRequiredService<TSessionApplicationViewModel>();
                
                await applicationViewModel.SetApplicationData(application, _cts.Token);

                // Uses string.Equals, so the identifier match is ordinal and case-sensitive.
                applicationViewModel.IsRecentlyUsed = 
                    runningApplications.Any(a => a.Identifier.Equals(application.Identifier));
                
                _originalApplications.Add(applicationViewModel);
            }
            
            // Sorts ordinally by Name and then by DisplayVersion. Uppercase letters come before
            // lowercase, so "Zeta" sorts before "alpha".
            _originalApplications = new ObservableCollection<TSessionApplicationViewModel>(
                    _originalApplications
                        .OrderBy(item => item.Name, StringComparer.Ordinal)
                        .ThenBy(item => item.DisplayVersion, StringComparer.Ordinal));
            
            HasAnyApplication = _originalApplications.Any();
            
            // Rebuilds Applications from the new list using the current query and filter.
            ApplyApplicationsFilter();
        }
        catch (OperationCanceledException) { }
        finally
        {
            // Runs on success, on cancellation and when an exception propagates, so the busy
            // dialog and the loading flag never stay set.
            if (refreshProvider)
            {
                _busyDialogService.ClearDialog();
            }
            
            IsLoadingApplications = false;
        }
    }

    /// <summary>
    /// Applications holds only instances that are also in the full list, so disposing the full list
    /// covers every view model once.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        SelectedApplicationInformationVisible = false;
        
        foreach (TSessionApplicationViewModel application in _originalApplications!)
        {
            await application.DisposeAsync();
        }
        
        GC.SuppressFinalize(this);
    }
}
