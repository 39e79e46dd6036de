/*
 * Backs a page that lists applications from a provider, lets the user search and filter them, and
 * asks for confirmation before download, update or delete. Navigating in registers for
 * player-state messages, resets the filter and query, creates a cancellation source and loads the
 * list. Navigating out unregisters, disposes the item view models and cancels the source. Each
 * load builds one view model per provider entry into _originalItems, sorts them, and ApplyFilter
 * copies the matching subset into the bound Items. The commands read _cts with the null-forgiving
 * operator, so they assume OnNavigatedTo has already run.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Prism.Regions;
using Prism.Services.Dialogs;
using Lorronix.Applications.Provider;
using Lorronix.Applications.State;
using Lorronix.Library.Dialogs;
using Lorronix.Library.File.Applications.Files;

namespace Lorronix.Applications.Wpf.ViewModels;

/// <summary>
/// Provides a base logic for application-management view models.
/// </summary>
/// <typeparam name="TApplication">
/// The concrete application view-model type stored by the collection.
/// </typeparam>
[ExcludeFromCodeCoverage]
public abstract partial class BaseApplicationsViewModel<TApplication> : ObservableObject, INavigationAware, IRecipient<PlayerStateChangedMessage>
    where TApplication : ApplicationViewModel
{
    /// <summary>
    /// Protected so that subclasses overriding Remove can reach the same file service the default
    /// removal uses.
    /// </summary>
    protected readonly IApplicationsFileService _applicationsFileService;
    private readonly IApplicationProvider _applicationProvider;
    protected readonly IBusyDialogService _busyDialogService;
    protected readonly IDialogService _dialogService;
    private readonly IMessenger _messenger;
    private readonly IPlayerStateProvider _playerStateProvider;
    private readonly IServiceProvider _serviceProvider;
    protected readonly IStringLocalizer _stringLocalizer;
    /// <summary>
    /// Created fresh on every OnNavigatedTo, then cancelled and disposed in OnNavigatedFrom; one
    /// token is shared by loading and by every command's download, update or delete.
    /// </summary>
    protected CancellationTokenSource? _cts;

    /// <summary>
    /// Gets a value indicating whether the corresponding element can be edited.
    /// </summary>
    [ObservableProperty]
    public partial bool? CanEdit { get; set; }

    /// <summary>
    /// Gets a value that indicates whether loading state is currently active.
    /// </summary>
    [ObservableProperty]
    public partial bool IsLoading { get; set; }

    /// <summary>
    /// Gets or sets the current application filter.
    /// </summary>
    [ObservableProperty]
    public partial ApplicationsFilter Filter { get; set; }

    /// <summary>
    /// Gets a value indicating whether has any application is true.
    /// </summary>
    [ObservableProperty]
    public partial bool HasAnyApplication { get; set; }

    /// <summary>
    /// Gets the list of displayed applications.
    /// </summary>
    public ObservableCollection<TApplication> Items { get; set; } = [];

    /// <summary>
    /// Gets the current query.
    /// </summary>
    [ObservableProperty]
    public partial string? CurrentQuery { get; set; }

    /// <summary>
    /// Gets or sets the selected application.
    /// </summary>
    [ObservableProperty]
    public partial TApplication? SelectedApplication { get; set; }

    /// <summary>
    /// Gets or sets whether the selected application information visible is displayed or updated.
    /// </summary>
    [ObservableProperty]
    public partial bool SelectedApplicationInformationVisible { get; set; }

    /// <summary>
    /// Gets the CanEditSelectedApplication value.
    /// </summary>
    [ObservableProperty]
    public partial bool? CanEditSelectedApplication { get; set; }

    /// <summary>
    /// Gets the delete confirmation content text identifier.
    /// </summary>
    protected virtual string DeleteConfirmationContentTextIdentifier
        => "Application_DeleteConfirmation";

    /// <summary>
    /// Holds every loaded item, unfiltered; Items only shows a filtered subset of these same
    /// objects. This class owns them and disposes them before a reload and on navigation away. Each
    /// load replaces it with a new sorted instance, so don't keep a reference to an old one.
    /// </summary>
    protected ObservableCollection<TApplication> _originalItems = [];

    /// <summary>
    /// Initializes a new instance of the BaseApplicationsViewModel type.
    /// </summary>
    protected BaseApplicationsViewModel(IApplicationsFileService applicationsFileService, IApplicationProvider applicationProvider, IBusyDialogService busyDialogService, IDialogService dialogService, IMessenger messenger, IPlayerStateProvider playerStateProvider, IServiceProvider serviceProvider, IStringLocalizer stringLocalizer)
    {
        _applicationsFileService = applicationsFileService;
        _applicationProvider = applicationProvider;
        _busyDialogService = busyDialogService;
        _dialogService = dialogService;
        _messenger = messenger;
        _playerStateProvider = playerStateProvider;
        _serviceProvider = serviceProvider;
        _stringLocalizer = stringLocalizer;
    }

    /// <summary>
    /// Returns whether this is a valid navigation target.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
        => true;

    /// <summary>
    /// Performs navigated to.
    /// </summary>
    public virtual async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Subscribes Receive to PlayerStateChangedMessage so CanEdit stays current while the page
        // is shown; OnNavigatedFrom undoes this with UnregisterAll.
        _messenger.RegisterAll(this);

        CanEdit = _playerStateProvider.CanEdit;
        Filter = ApplicationsFilter.All;
        CurrentQuery = string.Empty;
        SelectedApplication = default;
        // A new source is needed on each visit because the previous one was disposed when the page
        // was left.
        _cts = new CancellationTokenSource();

        try
        {
            // The provider is asked to refresh only when it has no applications yet (null or
            // empty). Otherwise the cached list is turned into view models without calling the
            // provider's Update.
            await UpdateApplications(_applicationProvider.Applications is null || !_applicationProvider.Applications.Any());
        }
        catch (Exception ex)
        {
            // Because this is async void, an exception cannot reach the caller, so it is shown in
            // a dialog here; cancellation never gets this far because UpdateApplications catches
            // it.
            string title = _stringLocalizer.GetString("General_ErrorTitle");

            await _dialogService.ShowPositiveDialog(title, ex.Message, _stringLocalizer.GetString("General_Ok"));
        }
    }

    /// <summary>
    /// Performs navigated from.
    /// </summary>
    public virtual async void OnNavigatedFrom(NavigationContext navigationContext)
    {
        SelectedApplicationInformationVisible = false;

        _messenger.UnregisterAll(this);

        // Items refers to these same objects, so the displayed items are disposed too.
        foreach (TApplication application in _originalItems)
        {
            await application.DisposeAsync();
        }

        CanEdit = default;

        if (_cts is not null)
        {
            // Cancelling before Dispose lets any download, update or load still awaiting the token
            // see the cancellation.
            await _cts.CancelAsync();
        }

        _cts?.Dispose();
    }

    [RelayCommand]
    private void Search()
        => ApplyFilter();

    [RelayCommand]
    private void ApplyFilter()
    {
        IEnumerable<TApplication> result;

        if (!string.IsNullOrEmpty(CurrentQuery))
        {
            // The query matches a case-insensitive, invariant-culture substring of Name, and items
            // whose name is null or empty are dropped. For example, "cal" matches "Calculator" and
            // "LOCAL".
            result = _originalItems
                .Where(e => !string.IsNullOrEmpty(e.Name) && e.Name.Contains(CurrentQuery, StringComparison.InvariantCultureIgnoreCase))
                .ToArray();
        }
        else
        {
            result = _originalItems.ToArray();
        }

        // With ApplicationsFilter.All neither branch runs, so the query result is kept as it is.
        if (Filter == ApplicationsFilter.Downloaded)
        {
            result = result.Where(r => r.IsDownloaded);
        }
        else if (Filter == ApplicationsFilter.NotDownloaded)
        {
            result = result.Where(r => !r.IsDownloaded);
        }

        // Items is cleared and refilled in place, so bindings keep the same collection instance;
        // the deferred Where runs only while the items are added.
        Items.Clear();
        Items.AddRange(result);
    }

    [RelayCommand]
    public void ShowApplicationInformation(TApplication applicationViewModel)
    {
        SelectedApplication = applicationViewModel;
        SelectedApplicationInformationVisible = true;
        // The per-application edit right is computed only when the panel opens. Receive updates
        // CanEdit but not this value.
        CanEditSelectedApplication = _playerStateProvider.CanEditApplication(applicationViewModel.Identifier);
    }

    [RelayCommand]
    public void HideApplicationInformation()
    {
        SelectedApplicationInformationVisible = false;
    }

    /// <summary>
    /// An explicit refresh always updates the provider, which also shows the busy dialog.
    /// </summary>
    [RelayCommand]
    private async Task UpdateApplicationList()
        => await UpdateApplications(refreshProvider: true);

    [RelayCommand]
    private async Task Update(TApplication? model)
    {
        // The message gets the name, the installed version and size, and the cloud version and
        // size, each formatted by GetUpdateApplicationInformation.
        string message = _stringLocalizer.GetString(
            "Application_UpdateConfirmation",
            model!.Name,
            GetUpdateApplicationInformation(model.DisplayVersion, model.DisplayFileSize),
            GetUpdateApplicationInformation(model.CloudVersion, model.CloudFileSize)
        );

        // The callback overwrites result, and the action runs only if the dialog reports OK; the
        // same pattern is used in Download and Delete.
        ButtonResult result = ButtonResult.Yes;
        await _dialogService.ShowPositiveNegativeDialog(_stringLocalizer.GetString("Application_UpdateConfirmationTitle"), message, _stringLocalizer.GetString("Application_UpdateAccept"), _stringLocalizer.GetString("General_Close"), dialogResult => result = dialogResult.Result);

        if (result == ButtonResult.OK)
        {
            await model.Update(true, _cts!.Token);
        }
    }

    [RelayCommand]
    private async Task Download(TApplication? model)
    {
        StringBuilder additionalInformation = new();

        // The version line is added only when a cloud version is known, while the file size is
        // always added. For example, version "2.1" and size "15 MB" give "Version: 2.1", a line
        // break, then "File size: 15 MB", with localized labels.
        if (!string.IsNullOrEmpty(model!.CloudVersion))
        {
            additionalInformation
                .Append(_stringLocalizer.GetString("Application_ApplicationVersion")).Append(": ").AppendLine(model.CloudVersion);
        }

        additionalInformation
            .Append(_stringLocalizer.GetString("Application_FileSize")).Append(": ").Append(model.CloudFileSize);

        string message = _stringLocalizer.GetString(
            "Application_DownloadConfirmation",
            model.Name,
            additionalInformation.ToString()
        );

        ButtonResult result = ButtonResult.Yes;
        await _dialogService.ShowPositiveNegativeDialog(_stringLocalizer.GetString("Application_DownloadConfirmationTitle"), message, _stringLocalizer.GetString("Application_DownloadAccept"), _stringLocalizer.GetString("General_Close"), dialogResult => result = dialogResult.Result);

        if (result == ButtonResult.OK)
        {
            await model.Download(true, _cts!.Token);
        }
    }

    [RelayCommand]
    private async Task Delete(TApplication? model)
    {
        // The text key comes from a virtual property, so a subclass can show its own wording.
        string message = _stringLocalizer.GetString(
            DeleteConfirmationContentTextIdentifier,
            model!.Name
        );

        ButtonResult result = ButtonResult.Yes;
        await _dialogService.ShowPositiveNegativeDialog(_stringLocalizer.GetString("Application_DeleteConfirmationTitle"), message, _stringLocalizer.GetString("Application_DeleteAccept"), _stringLocalizer.GetString("General_Close"), dialogResult => result = dialogResult.Result);

        if (result == ButtonResult.OK)
        {
            await RemoveApplication(model, _cts!.Token);
        }
    }

    /// <summary>
    /// The removal runs in order: delete, refresh that application's provider entry and rebuild the
    /// list, then OnApplicationRemoved. Cancellation is ignored silently, and any other failure
    /// shows a localized error that names the application.
    /// </summary>
    private async Task RemoveApplication(TApplication model, CancellationToken cancellationToken)
    {
        try
        {
            await Remove(model, cancellationToken);
            await UpdateApplication(model, cancellationToken);
            OnApplicationRemoved(model);
        }
        catch (OperationCanceledException)
        {
            // Do nothing
        }
        catch (Exception)
        {
            string title = _stringLocalizer.GetString("General_ErrorTitle");
            string content = _stringLocalizer.GetString("Application_DeleteError", model.Name);

            await _dialogService.ShowPositiveDialog(title, content, _stringLocalizer.GetString("General_Ok"));
        }
    }

    /// <summary>
    /// Performs remove.
    /// </summary>
    protected virtual async Task Remove(TApplication model, CancellationToken cancellationToken)
        => _applicationsFileService.DeleteFile(model.Identifier, model.LorronixVersion, backup: false);

    /// <summary>
    /// Performs on application removed.
    /// </summary>
    protected virtual void OnApplicationRemoved(TApplication application)
    {
        // When the provider has no entry or no cloud data left for this identifier, the details
        // panel is hidden; otherwise it stays open.
        ApplicationData? applicationData = _applicationProvider.Get(application.Identifier);

        if (applicationData is null || applicationData.CloudData is null)
        {
            HideApplicationInformation();
        }
    }

    /// <summary>
    /// Performs update applications.
    /// </summary>
    protected async Task UpdateApplications(bool refreshProvider)
    {
        // IsLoading stays true for the whole rebuild, and the finally block resets it even on
        // error or cancellation.
        IsLoading = true;

        try
        {
            // The old view models are disposed and removed before new ones are built, so each
            // provider entry leads to exactly one live item.
            foreach (TApplication application in _originalItems)
            {
                await application.DisposeAsync();
            }

            _originalItems.Clear();

            if (refreshProvider)
            {
                // The busy dialog is shown only on a provider refresh, and the finally block
                // clears it under the same condition.
                _busyDialogService.ShowBusyDialog();
                await _applicationProvider.Update(_cts!.Token);
            }

            foreach (ApplicationData applicationData in _applicationProvider.Applications)
            {
                // Each item view model is taken from the service provider and then filled from its
                // provider entry.
                TApplication application = _serviceProvider.GetRequiredService<TApplication>();
                await application.SetApplicationData(applicationData, _cts!.Token);

                // The selection survives a reload: a match on Identifier (ordinal) points
                // SelectedApplication at the new instance, so the details panel shows the live
                // object.
                if (SelectedApplication is not null && applicationData.Identifier.Equals(SelectedApplication.Identifier, StringComparison.Ordinal))
                {
                    SelectedApplication = application;
                }

                _originalItems.Add(application);
            }

            // Items are sorted by Name and then by DisplayVersion, both ordinal, so uppercase
            // comes before lowercase: "Zeta" sorts ahead of "alpha".
            _originalItems = new ObservableCollection<TApplication>(_originalItems
                .OrderBy(item => item.Name, StringComparer.Ordinal)
                .ThenBy(item => item.DisplayVersion, StringComparer.Ordinal));

            HasAnyApplication = _originalItems.Any();
            // The current query and filter are applied again, so the visible list keeps what the
            // user selected.
            ApplyFilter();
        }
        catch (OperationCanceledException)
        {
            // Do nothing
        }
        finally
        {
            if (refreshProvider)
            {
                _busyDialogService.ClearDialog();
            }

            IsLoading = false;
        }
    }

    /// <summary>
    /// Performs update application.
    /// </summary>
    protected async Task UpdateApplication(TApplication model, CancellationToken cancellationToken)
    {
        // Only this application's provider entry is refreshed, then every view model is rebuilt
        // from the cached list without a full provider refresh.
        await _applicationProvider.Update(model.Identifier, cancellationToken);
        await UpdateApplications(false);
    }

    /// <summary>
    /// Performs receive.
    /// </summary>
    public void Receive(PlayerStateChangedMessage message)
    {
        // This updates only the page-wide edit flag; CanEditSelectedApplication keeps its value.
        CanEdit = message.CanEdit;
    }

    private string GetUpdateApplicationInformation(string? version, string fileSize)
    {
        StringBuilder additionalInformation = new();

        // This builds a single line: the version and " - " come first, then the size, e.g.
        // "Version: 1.0 - File size: 10 MB". The version part is left out when it is null or
        // empty.
        if (!string.IsNullOrEmpty(version))
        {
            additionalInformation
                .Append(_stringLocalizer.GetString("Application_ApplicationVersion")).Append(": ").Append(version).Append(" - ");
        }

        additionalInformation
            .Append(_stringLocalizer.GetString("Application_FileSize")).Append(": ").Append(fileSize);

        return additionalInformation.ToString();
    }
}
