/*
 * Backs the player's current-session panel by mirroring the joined session, its live connection
 * count and the visibility of the start and stop play buttons. The constructor subscribes to the
 * messenger. Play-status messages then refresh the buttons, and connection-list messages refresh
 * the count and the full-session warning. Session stays null until UpdateCurrentSessionData is
 * called from outside. StartPlay opens the play options dialog, copies the chosen options into the
 * play service's Data and only then starts play, while StopPlay hands over to the finish handler.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Extensions.Localization;

using Prism.Services.Dialogs;

using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Communication.Constants;
using Lorronix.Library.Identity.Identity;
using Lorronix.Library.Sessions.Messages;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Services;
using Lorronix.Player.Application.Data;
using Lorronix.Player.Application.Mappers;
using Lorronix.Player.Library.Messages;
using Lorronix.Player.Library.Sessions;


namespace Lorronix.Player.Application.ViewModels;

[ExcludeFromCodeCoverage]
public partial class CurrentSessionInformationViewModel : ObservableObject,
    IRecipient<PlayStatusChangedMessage>,
    IRecipient<SessionConnectionListUpdatedMessage>
{
    private readonly IClaimsPrincipalProvider _claimsPrincipalProvider;
    private readonly IDialogService _dialogService;
    private readonly IPlayService _playService;
    private readonly ISessionFinishHandler _sessionFinishHandler;
    private readonly ISessionService _sessionService;
    private readonly IStringLocalizer _stringLocalizer;
    private readonly PlayerSessionMapper _sessionMapper;

    #region Properties For Views

    [ObservableProperty]
    public partial IndexSessionViewModel? Session { get; set; }

    [ObservableProperty]
    public partial int? SessionConnections { get; set; }

    [ObservableProperty]
    public partial bool? ShowSessionConnectionsWarning { get; set; }

    [ObservableProperty]
    public partial bool? ShowStartPlay { get; set; }

    [ObservableProperty]
    public partial bool? ShowStopPlay { get; set; }

    #endregion

    #region Constructor And Destructor

    public CurrentSessionInformationViewModel(
        IClaimsPrincipalProvider claimsPrincipalProvider,
        IDialogService dialogService,
        IMessenger? messenger,
        IPlayService playService,
        ISessionFinishHandler sessionFinishHandler,
        ISessionService sessionService,
        IStringLocalizer stringLocalizer,
        PlayerSessionMapper sessionMapper)
    {
        _claimsPrincipalProvider = claimsPrincipalProvider;
        _dialogService = dialogService;
        _playService = playService;
        _sessionFinishHandler = sessionFinishHandler;
        _sessionService = sessionService;
        _stringLocalizer = stringLocalizer;
        _sessionMapper = sessionMapper;

        // A null messenger is accepted and leaves the view model without message subscriptions;
        // otherwise RegisterAll hooks up both IRecipient interfaces.
        messenger?.RegisterAll(this);
    }

    public void Receive(PlayStatusChangedMessage message)
    {
        UpdateButtonsVisibility();
    }

    public void Receive(SessionConnectionListUpdatedMessage message)
    {
        // Updates whose client id is not accepted by ClientIdNames.IsClient are ignored.
        if (!ClientIdNames.IsClient(message.ClientId))
        {
            return;
        }

        UpdateCurrentSessionConnections();
    }

    #endregion

    #region Commands

    [RelayCommand]
    public async Task StartPlay()
    {
        // The dialog reports its result through a callback, so a TaskCompletionSource turns that
        // callback into a task the command can await.
        var tcs = new TaskCompletionSource<IDialogResult>();

        _dialogService.ShowDialog("PlayOptionsDialog", null, dialogResult =>
        {
            tcs.SetResult(dialogResult);
        });

        var result = await tcs.Task;
        // Any result other than OK leaves the play data untouched and does not start play.
        if (result.Result != ButtonResult.OK)
        {
            return;
        }

        // The options are copied before Start so that the play service works with the values
        // chosen in the dialog.
        CopyFormOptions(result.Parameters.GetValue<PlayFormData>(ParameterNames.PlayFormDataParameterName));

        await _playService.Start(CancellationToken.None);
    }

    [RelayCommand]
    public async Task StopPlay()
    {
        await _sessionFinishHandler.StopInJoinedSession();
    }

    private void CopyFormOptions(PlayFormData options)
    {
        _playService.Data.AvatarName = options.AvatarName;
        _playService.Data.IsVR = options.IsVR;
        _playService.Data.ExtraParameters = options.ExtraParameters;

        // A hand tracker is kept only in VR mode, and a negative value such as -1 is stored as
        // null; outside VR it is always cleared.
        if (options.IsVR)
        {
            _playService.Data.HandTracker = options.HandTracker;
            if (_playService.Data.HandTracker < 0)
            {
                _playService.Data.HandTracker = null;
            }
        }
        else
        {
            _playService.Data.HandTracker = null;
        }
    }

    #endregion

    public void UpdateCurrentSessionData()
    {
        // Outside a session only Session is cleared; the connection count and the button flags
        // keep their previous values.
        if (!_sessionService.IsInSession)
        {
            Session = null;
            return;
        }

        Session = _sessionMapper.IndexSessionDataToIndexSessionViewModel(_sessionService.Session);
        this.UpdateCurrentSessionConnections();
        this.UpdateButtonsVisibility();
    }

    private void UpdateCurrentSessionConnections()
    {
        // A null connection count from the session service is shown as 0.
        SessionConnections = _sessionService.CurrentConnections ?? 0;
        // The warning turns on once connections reach the maximum, so 8 of 8 gives true; with no
        // session the lifted comparison against null gives false.
        this.ShowSessionConnectionsWarning = SessionConnections >= Session?.MaxConnections;
    }

    private void UpdateButtonsVisibility()
    {
        ShowStartPlay = _playService.CanStart;
        ShowStopPlay = _playService.CanStop;
    }
}
