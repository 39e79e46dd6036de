/*
 * Drives the sessions page. On navigation it subscribes to session status messages and creates one
 * cancellation source that it shares with the child view models. It then loads applications and
 * sessions, and either handles a pending deep-link join or reflects the session service's current
 * state. Commands create a session (update check, mode dialog, create, fetch, optional join), join
 * one by id or from the list, and leave or stop the current one. Dialog callbacks are turned into
 * awaitable tasks through TaskCompletionSource. Leaving the page unregisters, disposes the
 * applications view model and cancels the shared token, so commands that use _cts rely on
 * OnNavigatedTo having run first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using FluentResults;
using Microsoft.Extensions.Localization;
using Prism.Regions;
using Prism.Services.Dialogs;
using Lorronix.Applications.Application;
using Lorronix.Applications.DeepLinking;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Library.Dialogs;
using Lorronix.Library.Identity;
using Lorronix.Library.Identity.Events;
using Lorronix.Library.Identity.Identity;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Messages;
using Lorronix.Library.Sessions.Services;

namespace Lorronix.Player.Application.ViewModels;

[ExcludeFromCodeCoverage]
public partial class SessionsViewModel
    : ObservableObject, INavigationAware, IRecipient<SessionStatusChangedMessage>
{
    /// <summary>
    /// Replaced on each OnNavigatedTo and cancelled then disposed in OnNavigatedFrom. It is shared
    /// with ActiveSessions and SessionApplications so one cancel stops their work too. Commands
    /// dereference it with !, so they assume a navigation has already happened.
    /// </summary>
    private CancellationTokenSource? _cts;

    private readonly IApplicationDispatcherService _applicationDispatcherService;

    private readonly IApplicationHistoryService _applicationHistoryService;

    private readonly IBusyDialogService _busyDialogService;

    private readonly IClaimsPrincipalProvider _claimsPrincipalProvider;

    private readonly IDeepLinkingService _deepLinkingService;

    private readonly IDialogService _dialogService;

    private readonly IMessenger _messenger;

    private readonly ISessionService _sessionService;

    private readonly IStringLocalizer _stringLocalizer;

    public SessionsViewModel(
        ActiveSessionsViewModel activeSessionsViewModel,
        CurrentSessionInformationViewModel currentSessionInformationViewModel,
        IApplicationDispatcherService applicationDispatcherService,
        IApplicationHistoryService applicationHistoryService,
        IBusyDialogService busyDialogService,
        IClaimsPrincipalProvider claimsPrincipalProvider,
        IDeepLinkingService deepLinkingService,
        IDialogService dialogService,
        IIdentityService identityService,
        IMessenger messenger,
        ISessionService sessionService,
        IStringLocalizer stringLocalizer,
        SessionApplicationsViewModel sessionApplications)
    {
        ActiveSessions = activeSessionsViewModel;
        CurrentSessionInformation = currentSessionInformationViewModel;
        _applicationDispatcherService = applicationDispatcherService;
        _applicationHistoryService = applicationHistoryService;
        _busyDialogService = busyDialogService;
        _claimsPrincipalProvider = claimsPrincipalProvider;
        _deepLinkingService = deepLinkingService;
        _dialogService = dialogService;
        _messenger = messenger;
        _sessionService = sessionService;
        _stringLocalizer = stringLocalizer;
        SessionApplications = sessionApplications;

        // When already logged in, the welcome text is set at once and no handler is attached.
        // Otherwise it is filled in on the next login state change. With a null identity service
        // WelcomeMessage stays null.
        if (identityService != null)
        {
            if (identityService.IsLoggedIn)
            {
                FormatWelcomeMessage();

                return;
            }

            // Runs on every login state change, logout included, and rereads the display name from
            // the current principal each time.
            identityService.LoggedStateChanged += (object? _, LoggedStateChangedEventArgs _) => FormatWelcomeMessage();
        }
    }

    /// <summary>
    /// Set in OnNavigatedTo from the create-session claim; it also gates whether a navigation
    /// parameter may open the application picker.
    /// </summary>
    [ObservableProperty]
    public partial bool HasCreateSessionPermission { get; set; }

    [ObservableProperty]
    public partial bool IsInSession { get; set; }

    /// <summary>
    /// Set by StartApplicationSelection or by the new-session navigation parameter. It is cleared
    /// by cancel, after a mode is chosen, or when CreateSession finishes on any path.
    /// </summary>
    [ObservableProperty]
    public partial bool IsSelectingApplication { get; set; }

    [ObservableProperty]
    public partial SessionApplicationsViewModel SessionApplications { get; set; }

    [ObservableProperty]
    public partial ActiveSessionsViewModel ActiveSessions { get; set; }

    [ObservableProperty]
    public partial CurrentSessionInformationViewModel CurrentSessionInformation { get; set; }

    [ObservableProperty]
    public partial string? WelcomeMessage { get; set; }

    /// <summary>
    /// Acts only when a session stopped and this client is not its owner; every other status is
    /// ignored. Being async void, an exception thrown after the first await is not returned to the
    /// messenger.
    /// </summary>
    public async void Receive(SessionStatusChangedMessage message)
    {
        if (message.SessionStatus == SessionStatus.Stopped && !message.IsSessionOwner)
        {
            // Local in-session state is reset before the session is dropped from the list, so the
            // current-session panel no longer shows it.
            if (IsInSession)
            {
                IsInSession = false;
                CurrentSessionInformation.UpdateCurrentSessionData();
            }

            ActiveSessions.RemoveSession(message.SessionId);

            // The outer check already requires a non-owner, so the second branch is taken whenever
            // Exception is null. Exactly one dialog shows: the network text if an exception came
            // with the message, otherwise the stopped-by-owner text. CancellationToken.None keeps
            // navigation from cutting the dispatch short.
            await _applicationDispatcherService.DispatchAsync(
                async () =>
                {
                    Task? task = null;

                    if (message.Exception != null)
                    {
                        task = _dialogService.ShowPositiveDialog(
                            _stringLocalizer.GetString("SessionInfo_SessionStoppedMessageTitle"),
                            _stringLocalizer.GetString("SessionInfo_SessionStoppedByNetworkMessage"),
                            _stringLocalizer.GetString("General_Ok"));
                    }
                    else if (!message.IsSessionOwner)
                    {
                        task = _dialogService.ShowPositiveDialog(
                            _stringLocalizer.GetString("SessionInfo_SessionStoppedMessageTitle"),
                            _stringLocalizer.GetString("SessionInfo_SessionStoppedByOwnerMessage"),
                            _stringLocalizer.GetString("General_Ok"));
                    }

                    if (task != null)
                    {
                        await task;
                    }
                },
                CancellationToken.None);
        }
    }

    /// <summary>
    /// Returning true makes the region reuse this instance for every navigation instead of creating
    /// a new one.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Registered first so status changes during the loading below are already received.
        _messenger.RegisterAll(this);

        _cts = new CancellationTokenSource();

        ActiveSessions.SetCancellationTokenSource(_cts);

        SessionApplications.SetCancellationTokenSource(_cts);

        // GetCreateSession yields a nullable bool. A missing claim (null) grants permission; only
        // an explicit false denies it.
        HasCreateSessionPermission = _claimsPrincipalProvider.ClaimsPrincipal.GetCreateSession() is null or true;

        // The main menu's "new session" item navigates here with NewSessionParameterName to open the
        // application picker.
        IsSelectingApplication = HasCreateSessionPermission && navigationContext.Parameters.ContainsKey(ParameterNames.NewSessionParameterName);

        // Clears any choice left from a previous visit before the list is reloaded.
        SessionApplications.SelectedApplication = null;

        // A failure to load applications is shown to the user with the exception text, and loading
        // continues with the sessions list.
        try
        {
            await SessionApplications.UpdateApplications();
        }
        catch (Exception ex)
        {
            await _dialogService.ShowPositiveDialog(_stringLocalizer.GetString("General_ErrorTitle"), ex.Message, _stringLocalizer.GetString("General_Ok"));
        }

        SessionApplications.ClearFilters();

        await ActiveSessions.UpdateSessions();

        // A deep-link join runs only once. It is marked processed before the join starts, so a
        // later navigation to this page does not join again. When a join is requested the id is
        // assumed non-null.
        if (_deepLinkingService.JoinSessionRequested(out var joinSessionId)
            && !_deepLinkingService.IsJoinSessionRequestedMessageProcessed())
        {
            _deepLinkingService.ProcessJoinSessionRequestedMessage();

            await JoinSessionById(joinSessionId!, _cts.Token);
        }
        else
        {
            // Without a deep link the flag is taken from the session service, and the
            // current-session panel is refreshed only when a session is active.
            IsInSession = _sessionService.IsInSession;

            if (IsInSession)
            {
                CurrentSessionInformation.UpdateCurrentSessionData();
            }
        }
    }

    /// <summary>
    /// Unregistering first stops status messages from reaching a view model that is being torn
    /// down. After this _cts is disposed but not set to null; the next OnNavigatedTo replaces it.
    /// </summary>
    public async void OnNavigatedFrom(NavigationContext navigationContext)
    {
        _messenger.UnregisterAll(this);

        await SessionApplications.DisposeAsync();

        if (_cts != null)
        {
            await _cts.CancelAsync();
        }

        _cts?.Dispose();
    }

    [RelayCommand]
    public void StartApplicationSelection()
    {
        // Filters are cleared so the picker always opens showing every application.
        SessionApplications.ClearFilters();

        IsSelectingApplication = true;
    }

    [RelayCommand]
    public void CancelApplicationSelection()
    {
        IsSelectingApplication = false;
    }

    /// <summary>
    /// HandleApplicationUpdates returns a Result&lt;bool&gt;. A failed result shows an update or
    /// download error depending on IsDownloaded. A successful false ends quietly without opening
    /// the mode dialog. A cancelled mode dialog leaves IsSelectingApplication true, so the picker
    /// stays open. Cancellation anywhere clears the busy dialog that CreateSession may have left
    /// showing.
    /// </summary>
    [RelayCommand]
    public async Task SelectApplication(SessionApplicationViewModel application)
    {
        try
        {
            var updateResult = await SessionApplications.HandleApplicationUpdates(
                application,
                "Sessions_SessionApplicationNotDownloadedContent",
                "Sessions_SessionApplicationNotUpdatedContent",
                true);

            if (!updateResult.IsSuccess)
            {
                await _dialogService.ShowPositiveDialog(
                    _stringLocalizer.GetString("General_ErrorTitle"),
                    _stringLocalizer.GetString(
                        application.IsDownloaded ? "Application_UpdateError" : "Application_DownloadError",
                        application.Name,
                        updateResult.ErrorsToString()),
                    _stringLocalizer.GetString("General_Ok"));

                return;
            }

            if (!updateResult.Value)
            {
                return;
            }

            var sessionSelectionResult = await SelectSessionMode(application);

            if (sessionSelectionResult.IsSuccess)
            {
                IsSelectingApplication = false;

                // _cts is read here and not captured earlier, so it is the source of the current
                // navigation.
                await CreateSession(application, sessionSelectionResult.Value, _cts!.Token);
            }
        }
        catch (OperationCanceledException)
        {
            _busyDialogService.ClearDialog();
        }
    }

    [RelayCommand]
    public async Task StartJoinSessionById()
    {
        // The empty initial value is always overwritten by the dialog result. A null or empty
        // identifier, from cancel or blank input, skips the join.
        var sessionId = string.Empty;

        var tcs = new TaskCompletionSource<string?>();

        // Only an OK close reads JoinSessionIdentifier; any other button completes the task with
        // null.
        _dialogService.Show(
            "JoinSession",
            dialogResult =>
            {
                if (dialogResult.Result != ButtonResult.OK)
                {
                    tcs.SetResult(null);

                    return;
                }

                var identifier = dialogResult.Parameters.GetValue<string>("JoinSessionIdentifier");

                tcs.SetResult(identifier);
            });

        sessionId = await tcs.Task;

        if (!string.IsNullOrEmpty(sessionId))
        {
            await JoinSessionById(sessionId, _cts!.Token);
        }
    }

    [RelayCommand]
    public async Task JoinSession(IndexSessionViewModel indexSessionViewModel)
    {
        // Uses the same lookup-and-join path as a typed id, so the session is fetched again by its
        // id first.
        await JoinSessionById(indexSessionViewModel.SessionId, _cts!.Token);
    }

    [RelayCommand]
    public async Task LeaveCurrentSession()
    {
        // CancellationToken.None lets the leave finish even if the page is navigated away
        // meanwhile. State is cleared only when the leave succeeds.
        var dialogResult = await ActiveSessions.ShowLeaveSessionConfirmationDialog();

        if (dialogResult != ButtonResult.OK)
        {
            return;
        }

        var leaveResult = await ActiveSessions.LeaveSession(CancellationToken.None);

        if (leaveResult.IsSuccess)
        {
            IsInSession = false;

            CurrentSessionInformation.UpdateCurrentSessionData();
        }
    }

    [RelayCommand]
    public async Task StopCurrentSession()
    {
        var dialogResult = await ActiveSessions.ShowStopSessionConfirmationDialog();

        if (dialogResult != ButtonResult.OK)
        {
            return;
        }

        // The id is captured before leaving so the stop targets the session that was left,
        // whatever UpdateCurrentSessionData does to Session afterwards. Stop is attempted only
        // after a successful leave, and its result is not checked.
        var sessionId = CurrentSessionInformation.Session!.SessionId;

        var leaveResult = await ActiveSessions.LeaveSession(CancellationToken.None);

        if (leaveResult.IsSuccess)
        {
            IsInSession = false;

            CurrentSessionInformation.UpdateCurrentSessionData();

            await ActiveSessions.StopSession(sessionId, CancellationToken.None);
        }
    }

    /// <summary>
    /// Every exit path ends with IsSelectingApplication false. Each failure clears the busy dialog
    /// before showing the error, so the two dialogs never overlap. Create returns an id, which Get
    /// turns into the full session data needed for the list and for Join.
    /// </summary>
    private async Task CreateSession(
        SessionApplicationViewModel application,
        SessionModeSelectionData sessionSelectionResult,
        CancellationToken cancellationToken)
    {
        _busyDialogService.ShowBusyDialog();

        var data = new CreateSessionData
        {
            Application = new ApplicationSessionData(
                application.Identifier,
                application.Name,
                application.LorronixVersion),
            Mode = sessionSelectionResult.SessionMode
        };

        var result = await _sessionService.Create(data, cancellationToken);

        if (!result.IsSuccess)
        {
            _busyDialogService.ClearDialog();

            await ShowSessionCreationErrorMessage(cancellationToken);

            IsSelectingApplication = false;

            return;
        }

        var getSessionResult = await _sessionService.Get(result.Value, cancellationToken);

        if (!getSessionResult.IsSuccess)
        {
            _busyDialogService.ClearDialog();

            await ShowSessionCreationErrorMessage(cancellationToken);

            IsSelectingApplication = false;

            return;
        }

        // The session is added to the list and recorded in history before any join, so it stays
        // visible and recorded even if the join fails.
        ActiveSessions.AddSession(getSessionResult.Value);

        await SaveRanApplication(application, cancellationToken);

        if (!sessionSelectionResult.JoinAfterCreate)
        {
            _busyDialogService.ClearDialog();

            IsSelectingApplication = false;

            return;
        }

        // The busy dialog is cleared whether the join succeeds or fails. A join error is shown
        // with CancellationToken.None.
        var joinResult = await _sessionService.Join(getSessionResult.Value, cancellationToken);

        _busyDialogService.ClearDialog();

        if (joinResult.IsSuccess)
        {
            IsInSession = true;

            CurrentSessionInformation.UpdateCurrentSessionData();
        }
        else
        {
            await ShowErrorMessage(_stringLocalizer.GetString("General_ErrorTitle"),
                _stringLocalizer.GetString("Sessions_JoinServerErrorTitle"),
                CancellationToken.None);
        }

        IsSelectingApplication = false;
    }

    /// <summary>
    /// Engine must be non-null because .Value is read unconditionally. A cancelled dialog becomes
    /// Result.Fail with an empty message; callers only test IsSuccess, so the empty text is never
    /// shown.
    /// </summary>
    private async Task<Result<SessionModeSelectionData>> SelectSessionMode(SessionApplicationViewModel application)
    {
        var dialogParameters = new DialogParameters
        {
            { "ApplicationIsUpdated", application.IsUpdated },
            { "IsDownloadAvailable", application.IsDownloadAvailable },
            { "Engine", application.Engine!.Value }
        };

        var taskCompletionSource = new TaskCompletionSource<SessionModeSelectionData?>();

        _dialogService.Show("SelectSessionMode",
            dialogParameters,
            (IDialogResult dialogResult) =>
            {
                if (dialogResult.Result != ButtonResult.OK)
                {
                    taskCompletionSource.SetResult(null);

                    return;
                }

                // The dialog is expected to return both keys whenever it closes with OK.
                var sessionMode = dialogResult.Parameters.GetValue<SessionMode>("SessionCreateMode");

                var joinAfterCreate = dialogResult.Parameters.GetValue<bool>("SessionCreateAndJoin");

                taskCompletionSource.SetResult(new SessionModeSelectionData
                {
                    JoinAfterCreate = joinAfterCreate, SessionMode = sessionMode
                });
            });

        var result = await taskCompletionSource.Task;

        return result == null ? Result.Fail(string.Empty) : Result.Ok(result);
    }

    private async Task JoinSessionById(string sessionId, CancellationToken cancellationToken)
    {
        // A failed lookup shows the general join error naming the id; no join is tried.
        var getSessionResult = await _sessionService.Get(sessionId, cancellationToken);

        if (!getSessionResult.IsSuccess)
        {
            await ShowSessionJoinErrorMessage(sessionId, cancellationToken);
        }
        else
        {
            await TryJoinSession(getSessionResult.Value, cancellationToken);
        }
    }

    private async Task TryJoinSession(IndexSessionData session, CancellationToken cancellationToken)
    {
        // The session's application is matched by ordinal, case-sensitive identifier against the
        // loaded list. A session whose application is not in that list cannot be joined, and an
        // error is shown instead.
        var application = SessionApplications.AllApplications.FirstOrDefault(a =>
            a.Identifier.Equals(session.Application.Identifier, StringComparison.Ordinal));

        if (application == null)
        {
            await ShowErrorMessage(_stringLocalizer.GetString("General_ErrorTitle"),
                _stringLocalizer.GetString("Sessions_SessionWithoutApplicationMessage"),
                cancellationToken);
        }
        else
        {
            await TryJoinSession(session, application, cancellationToken);
        }
    }

    private async Task TryJoinSession(
        IndexSessionData session,
        SessionApplicationViewModel application,
        CancellationToken cancellationToken)
    {
        try
        {
            // Example: a Local session whose application is downloaded skips the update check and
            // joins directly. A Cloud session always runs the check, and a false result skips the
            // join.
            var shouldJoinSession = true;

            // A cloud session always goes through the update check so the local application
            // matches before joining. A local session is checked only when the application is
            // not yet downloaded.
            var isCloudSession = session.Mode == SessionMode.Cloud;

            var isApplicationNotDownloaded = session.Mode == SessionMode.Local && !application.IsDownloaded;

            if (isCloudSession || isApplicationNotDownloaded)
            {
                var handleApplicationUpdatesResult = await SessionApplications.HandleApplicationUpdates(
                    session.Application.Identifier,
                    "Sessions_SessionJoinApplicationNotDownloadedContent",
                    "Sessions_SessionJoinApplicationNotUpdatedContent",
                    false);

                if (!handleApplicationUpdatesResult.IsSuccess)
                {
                    // The shared _cts is checked rather than the parameter: once the page is left,
                    // an update failure ends silently instead of showing an error.
                    if (!_cts!.IsCancellationRequested)
                    {
                        await ShowSessionJoinErrorMessage(session.SessionId,
                            handleApplicationUpdatesResult.ErrorsToString(),
                            cancellationToken);
                    }

                    return;
                }

                shouldJoinSession = handleApplicationUpdatesResult.Value;
            }

            if (shouldJoinSession)
            {
                _busyDialogService.ShowBusyDialog();

                var result = await _sessionService.Join(session, cancellationToken);

                // The busy dialog is cleared before the result is checked, so it closes on success
                // and on failure.
                _busyDialogService.ClearDialog();

                if (result.IsSuccess)
                {
                    IsInSession = true;

                    CurrentSessionInformation.UpdateCurrentSessionData();
                }
                else
                {
                    await ShowErrorMessage(_stringLocalizer.GetString("General_ErrorTitle"),
                        _stringLocalizer.GetString("Sessions_JoinServerErrorTitle"),
                        cancellationToken);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Discard
        }
    }

    private async Task SaveRanApplication(SessionApplicationViewModel application, CancellationToken cancellationToken)
    {
        // ApplicationEnvironments.Cloud is always recorded, whatever session mode was chosen. new
        // Version throws if LorronixVersion is not a parseable version string.
        await _applicationHistoryService.SaveRanApplication(application.Identifier,
            new Version(application.LorronixVersion),
            ApplicationEnvironments.Cloud,
            cancellationToken);
    }

    private async Task ShowErrorMessage(string title, string message, CancellationToken cancellationToken)
    {
        // An empty title falls back to the generic error title. An empty message shows no dialog
        // at all.
        var dialogTitle = !string.IsNullOrEmpty(title) ? title : _stringLocalizer.GetString("General_ErrorTitle");

        if (!string.IsNullOrEmpty(message))
        {
            var tcs = new TaskCompletionSource<bool>();

            // When the token is cancelled the wait task is cancelled, so awaiting it throws
            // OperationCanceledException; the calling join and selection paths catch it.
            cancellationToken.Register(() => tcs.TrySetCanceled());

            await _dialogService.ShowPositiveDialog(
                dialogTitle,
                message,
                _stringLocalizer.GetString("General_Ok"),
                dialogResult =>
                {
                    // Any close of the dialog finishes the wait.
                    tcs.TrySetResult(dialogResult.Result == ButtonResult.OK);
                });

            // Waits for the dialog's close callback, so callers continue only after the user
            // dismissed it or the token was cancelled.
            await tcs.Task;
        }
    }

    private async Task ShowSessionCreationErrorMessage(CancellationToken cancellationToken)
    {
        // Used for both the create and the fetch failure, so the user sees the same text either
        // way.
        await ShowErrorMessage(
            _stringLocalizer.GetString("General_ErrorTitle"),
            _stringLocalizer.GetString("Sessions_SessionCreationError"),
            cancellationToken);
    }

    private async Task ShowSessionJoinErrorMessage(string sessionId, CancellationToken cancellationToken)
    {
        await ShowSessionJoinErrorMessage(sessionId, string.Empty, cancellationToken);
    }

    private async Task ShowSessionJoinErrorMessage(
        string sessionId,
        string additionalMessage,
        CancellationToken cancellationToken)
    {
        // The message is the localized general error containing the id, then a blank line, then
        // the extra detail. With an empty detail, as in the single-id overload, it ends after the
        // blank line.
        var message = new StringBuilder();

        message.AppendLine(_stringLocalizer.GetString(
                "Sessions_JoinGeneralError",
                sessionId))
            .AppendLine()
            .Append(additionalMessage);

        await ShowErrorMessage(
            _stringLocalizer.GetString("Sessions_JoinServerErrorTitle"),
            message.ToString(),
            cancellationToken);
    }

    private void FormatWelcomeMessage()
    {
        // The display name from the current principal is used as is, with no extra formatting.
        WelcomeMessage = _claimsPrincipalProvider.ClaimsPrincipal.GetDisplayName();
    }

    /// <summary>
    /// Carries the mode dialog's two choices from SelectSessionMode to CreateSession.
    /// </summary>
    private sealed class SessionModeSelectionData
    {
        public SessionMode SessionMode { get; set; }

        public bool JoinAfterCreate { get; set; }
    }
}
