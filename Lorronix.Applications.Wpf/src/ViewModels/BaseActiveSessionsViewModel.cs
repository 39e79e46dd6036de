/*
 * Base view model for the list of sessions created by the current user. It refreshes, stops and
 * leaves sessions through the session service while a busy dialog is shown, and reports failures
 * in dialogs. State is shared through the Sessions collection, which is either replaced or edited
 * in place, and through _cts, which UpdateSessions and the Stop command read. Callers must
 * therefore call SetCancellationTokenSource before using either. Subclasses reuse the confirmation
 * helpers and can override the per-session stop confirmation.
 */
namespace Lorronix.Applications.Wpf.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm.Native;
using FluentResults;
using Player.Application.Mappers;
using Library.Dialogs;
using Library.Sessions.Data;
using Library.Sessions.Services;
using Microsoft.Extensions.Localization;
using Prism.Services.Dialogs;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
public abstract partial class BaseActiveSessionsViewModel : ObservableObject
{
    private readonly IBusyDialogService _busyDialogService;
    protected readonly IDialogService _dialogService;
    private readonly ISessionService _sessionService;
    protected readonly IStringLocalizer _stringLocalizer;
    private readonly PlayerSessionMapper _sessionMapper;
    /// <summary>
    /// Supplied from outside by SetCancellationTokenSource and never created here; while it is
    /// unset, UpdateSessions and Stop have no token to read.
    /// </summary>
    private CancellationTokenSource _cts;

    /// <summary>
    /// AddSession and UpdateSessions replace the whole collection, which raises a property change;
    /// RemoveSession edits the current instance in place.
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<IndexSessionViewModel> Sessions { get; set; }

    protected BaseActiveSessionsViewModel(
        IBusyDialogService busyDialogService,
        IDialogService dialogService,
        PlayerSessionMapper sessionMapper,
        ISessionService sessionService,
        IStringLocalizer stringLocalizer)
    {
        _busyDialogService = busyDialogService;
        _dialogService = dialogService;
        _sessionService = sessionService;
        _stringLocalizer = stringLocalizer;
        _sessionMapper = sessionMapper;
    }

    public void SetCancellationTokenSource(CancellationTokenSource cts)
    {
        _cts = cts;
    }

    [RelayCommand]
    private async Task UpdateSessionsList()
    {
        await UpdateSessions();
    }

    /// <summary>
    /// SetTextToClipboard swallows clipboard errors, so the "copied" dialog appears even when the
    /// copy did not happen.
    /// </summary>
    [RelayCommand]
    private async Task CopySessionId(IndexSessionViewModel item)
    {
        SetTextToClipboard(item.SessionId);
        await _dialogService.ShowPositiveDialog(
            _stringLocalizer.GetString("Sessions_SessionIdCopiedTitle"),
            _stringLocalizer.GetString("Sessions_SessionIdCopiedContent"),
            _stringLocalizer.GetString("General_Ok"));
    }

    /// <summary>
    /// The session is stopped only on OK. The confirmation goes through the virtual overload so a
    /// subclass can word it per session.
    /// </summary>
    [RelayCommand]
    private async Task Stop(IndexSessionViewModel model)
    {
        var result = await ShowStopSessionConfirmationDialog(model);
        if (result == ButtonResult.OK)
        {
            await StopSession(model.SessionId, _cts.Token);
        }
    }

    public async Task<ButtonResult> ShowLeaveSessionConfirmationDialog()
    {
        return await ShowConfirmationDialog(
            _stringLocalizer.GetString("Sessions_LeaveSession"),
            _stringLocalizer.GetString("Sessions_LeaveSessionConfirmation"));
    }

    public async Task<ButtonResult> ShowStopSessionConfirmationDialog()
    {
        return await ShowConfirmationDialog(
            _stringLocalizer.GetString("Sessions_StopSession"),
            _stringLocalizer.GetString("Session_StopSessionConfirmation"));
    }

    /// <summary>
    /// The result starts as Cancel and changes only through the callback, so Cancel is returned if
    /// the callback has not run by the time the dialog call completes.
    /// </summary>
    protected async Task<ButtonResult> ShowConfirmationDialog(string title, string content)
    {
        ButtonResult result = ButtonResult.Cancel;

        await _dialogService.ShowPositiveNegativeDialog(
            title,
            content,
            _stringLocalizer.GetString("General_Continue"),
            _stringLocalizer.GetString("General_Cancel"),
            dialogResult => result = dialogResult.Result);

        return result;
    }

    public async Task<ResultBase> LeaveSession(CancellationToken cancellationToken)
    {
        ResultBase result = null;

        // The result is assigned inside the busy action and read once the busy dialog's task
        // completes.
        await _busyDialogService.ShowBusyDialog(
            async () =>
            {
                _busyDialogService.SetText(_stringLocalizer.GetString("Sessions_LeaveSession"));
                result = await _sessionService.Leave(cancellationToken);
            },
            cancellationToken);

        if (!result.IsSuccess)
        {
            // CancellationToken.None keeps a cancelled leave token from ending the wait on the
            // error dialog.
            await ShowErrorMessage(
                _stringLocalizer.GetString("General_ErrorTitle"),
                _stringLocalizer.GetString("Sessions_LeaveSessionError"),
                CancellationToken.None);
        }

        return result;
    }

    public async Task<ResultBase> StopSession(string sessionId, CancellationToken cancellationToken)
    {
        ResultBase result = null;

        // The session is removed from the list inside the busy action and only on success, so a
        // failed delete leaves the list unchanged.
        await _busyDialogService.ShowBusyDialog(
            async () =>
            {
                _busyDialogService.SetText(_stringLocalizer.GetString("Sessions_StopSession"));
                result = await _sessionService.Delete(sessionId, cancellationToken);

                if (result.IsSuccess)
                {
                    RemoveSession(sessionId);
                }
            },
            cancellationToken);

        if (!result.IsSuccess)
        {
            // Unlike the leave path, this error dialog does not go through ShowErrorMessage.
            await _dialogService.ShowPositiveDialog(
                _stringLocalizer.GetString("General_ErrorTitle"),
                _stringLocalizer.GetString("Sessions_StopSessionError"),
                _stringLocalizer.GetString("General_Ok"));
        }

        return result;
    }

    public async Task UpdateSessions()
    {
        // Once the shared token is cancelled, refreshing does nothing and keeps the current list.
        if (_cts.IsCancellationRequested)
        {
            return;
        }

        // The TaskCompletionSource carries the service result out of the busy action; awaiting its
        // task waits until SetResult has run.
        var tcs = new TaskCompletionSource<Result<IEnumerable<IndexSessionData>>>();

        // The busy dialog gets CancellationToken.None, while the service call inside it uses the
        // shared token.
        await _busyDialogService.ShowBusyDialog(
            async () =>
            {
                var result = await _sessionService.GetAllSessions(onlyCreatedByCurrentUser: true, _cts.Token);
                tcs.SetResult(result);
            },
            CancellationToken.None);

        var result = await tcs.Task;

        if (result.IsSuccess)
        {
            // Entries with a null or empty id are dropped, and the rest are sorted newest first.
            // For example, items dated Mon, Wed and Tue become Wed, Tue, Mon.
            Sessions = result.Value
                .Where(s => !string.IsNullOrEmpty(s.SessionId))
                .Select(Map)
                .OrderByDescending(s => s.Date)
                .ToObservableCollection();
        }
        else
        {
            await ShowErrorMessage(
                _stringLocalizer.GetString("General_ErrorTitle"),
                _stringLocalizer.GetString("Sessions_RefreshSessionsError"),
                CancellationToken.None);
        }
    }

    /// <summary>
    /// Sessions must already hold a collection. After the add, the list is re-sorted into a new
    /// collection, which raises a property change for bindings.
    /// </summary>
    public void AddSession(IndexSessionData sessionData)
    {
        Sessions.Add(Map(sessionData));
        Sessions = Sessions.OrderByDescending(s => s.Date).ToObservableCollection();
    }

    public void RemoveSession(string sessionId)
    {
        if (Sessions == null)
        {
            return;
        }

        // Uses an exact ordinal match and removes only the first matching entry.
        var session = Sessions.FirstOrDefault(s => s.SessionId.Equals(sessionId, StringComparison.Ordinal));
        if (session != null)
        {
            Sessions.Remove(session);
        }
    }

    /// <summary>
    /// The default implementation ignores the session and shows the generic stop prompt.
    /// </summary>
    protected virtual async Task<ButtonResult> ShowStopSessionConfirmationDialog(IndexSessionViewModel sessionViewModel)
    {
        return await ShowStopSessionConfirmationDialog();
    }

    private IndexSessionViewModel Map(IndexSessionData sessionData)
    {
        return _sessionMapper.IndexSessionDataToIndexSessionViewModel(sessionData);
    }

    private async Task ShowErrorMessage(string title, string message, CancellationToken cancellationToken)
    {
        // An empty or null title falls back to the localized generic error title.
        var localizedTitle = !string.IsNullOrEmpty(title) ? title : _stringLocalizer.GetString("General_ErrorTitle");

        // When the message is null or empty, no dialog is shown and the method returns at once.
        if (!string.IsNullOrEmpty(message))
        {
            var tcs = new TaskCompletionSource<bool>();

            // Cancelling the token ends the wait below without closing the dialog. With
            // CancellationToken.None, the wait lasts until the dialog is closed.
            cancellationToken.Register(tcs.SetCanceled);

            await _dialogService.ShowPositiveDialog(
                localizedTitle,
                message,
                _stringLocalizer.GetString("General_Ok"),
                dialogResult =>
                {
                    // TrySetResult is used because cancellation may already have completed the
                    // task; the OK flag is set but never read.
                    tcs.TrySetResult(dialogResult.Result == ButtonResult.OK);
                });

            await tcs.Task;
        }
    }

    /// <summary>
    /// Any exception from the WPF clipboard is caught and ignored, so this call never throws.
    /// </summary>
    protected static void SetTextToClipboard(string text)
    {
        try
        {
            System.Windows.Clipboard.SetText(text);
        }
        catch
        {
        }
    }
}
