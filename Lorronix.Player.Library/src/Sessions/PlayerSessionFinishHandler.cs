/*
 * Ends the player's part in a session and informs the local server. LeaveSession and
 * DeleteOwnedSession delegate to the session consumer service. StopInJoinedSession and incoming
 * session status messages instead build a SessionExitData aimed at this machine and pass it to
 * ExitSession. ExitSession wraps that data in an ExitSession message and sends it through a sender
 * resolved from a fresh scope of the server's service provider.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Applications.Server;
using Lorronix.Library.Core.Environments;
using Lorronix.Communication.Data;
using Lorronix.Communication.Messages;
using Lorronix.Library.Sessions.Messages;
using Lorronix.Library.Sessions.Services;
using Lorronix.Applications.Server.Communication.Local;

namespace Lorronix.Player.Library.Sessions;

/// <summary>
///  Implements <see cref="ISessionFinishHandler"/> for player application.
/// </summary>
public class PlayerSessionFinishHandler : ISessionFinishHandler, IRecipient<SessionStatusChangedMessage>
{
    private readonly IEnvironment _environment;
    private readonly ISessionConsumerService _sessionConsumerService;
    private readonly IServerServiceProviderAccessor  _serverServiceProviderAccessor;

    public PlayerSessionFinishHandler(IEnvironment environment, IMessenger messenger, ISessionConsumerService sessionConsumerService, IServerServiceProviderAccessor serverServiceProviderAccessor)
    {
        _environment = environment;
        _sessionConsumerService = sessionConsumerService;
        _serverServiceProviderAccessor = serverServiceProviderAccessor;
        // Registers for SessionStatusChangedMessage so Receive runs on every session status
        // change.
        messenger.RegisterAll(this);
    }

    /// <inheritdoc />
    public async Task LeaveSession()
    {
        await _sessionConsumerService.Leave(CancellationToken.None);
    }

    /// <inheritdoc />
    public async Task StopInJoinedSession()
    {
        // A stop started on this device reports SessionStopped without feedback, unlike a Stopped
        // status arriving through Receive, which shows feedback.
        var messageData = new SessionExitData
        {
            Reason = SessionExitData.SessionExitReason.SessionStopped,
            ShowFeedback = false,
            Targets = [_environment.MachineName]
        };
        await ExitSession(messageData, CancellationToken.None);
    }

    /// <inheritdoc />
    public async Task DeleteOwnedSession()
    {
        await _sessionConsumerService.Delete(CancellationToken.None);
    }
    
    /// <inheritdoc />
    public async void Receive(SessionStatusChangedMessage message)
    {
        SessionExitData.SessionExitReason? reason = null;
        var showFeedback = false;
        // A session left here exits quietly. A stopped or lost session exits with feedback
        // shown. Any other status produces no message.
        switch (message.SessionStatus)
        {
            case SessionStatus.Left:
                // A Left status is reported to the target machine as FinishedInOtherDevice.
                reason = SessionExitData.SessionExitReason.FinishedInOtherDevice;
                showFeedback = false;
                break;
            case SessionStatus.Stopped:
                reason = SessionExitData.SessionExitReason.SessionStopped;
                showFeedback = true;
                break;
        }
        // Statuses the switch does not handle leave reason null, so nothing is sent.
        if (reason == null)
        {
            return;
        }
        // Sends a communication message to Unity and the communication service informing of the session finalization
        var messageData = new SessionExitData
        {
            Reason = reason.Value,
            ShowFeedback = showFeedback,
            Targets = [_environment.MachineName]
        };
        await ExitSession(messageData, CancellationToken.None);
    }

    /// <inheritdoc />
    public async Task ExitSession(SessionExitData sessionExitData, CancellationToken cancellationToken)
    {
        // Sends a communication message to Unity and the communication service informing of the session finalization
        var message = new Message<SessionExitData>
        {
            Type = "ExitSession", Data = sessionExitData
        };
        // A new async scope is created on each call so the scoped sender comes from the server's
        // provider. The finally block disposes the scope even when Send throws or is cancelled.
        var scope = _serverServiceProviderAccessor.ServiceProvider.CreateAsyncScope();
        try
        {
            await scope.ServiceProvider.GetRequiredService<ILocalServerMessageSenderService>()
                .Send(message, cancellationToken);
        }
        finally
        {
            await scope.DisposeAsync();
        }
    }
}
