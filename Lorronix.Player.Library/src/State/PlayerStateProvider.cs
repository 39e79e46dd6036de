using CommunityToolkit.Mvvm.Messaging;
using Lorronix.Applications.Sessions.State;
using Lorronix.Library.Sessions.Messages;
using Lorronix.Library.Sessions.Services;

namespace Lorronix.Player.Library.State;

/// <summary>
/// Implements <see cref="IStateProvider"/> for player application.
/// </summary>
public class PlayerStateProvider : BasePlayerStateProvider, IRecipient<SessionStatusChangedMessage>
{
    private readonly ISessionConsumerService _sessionConsumerService;

    /// <summary>
    /// Creates a new instance of <see cref="PlayerStateProvider"/> class.
    /// </summary>
    /// <param name="messenger">The messenger instance.</param>
    /// <param name="sessionService">The session service instance.</param>
    public PlayerStateProvider(IMessenger messenger, ISessionService sessionService, ISessionConsumerService sessionConsumerService) : base(messenger, sessionService)
    {
        _sessionConsumerService = sessionConsumerService;
    }
    
    /// <inheritdoc />
    public void Receive(SessionStatusChangedMessage message)
    {
        // Left and Stopped both count as leaving, so the state provider resets the same
        // way whether the user left or the session was stopped.
        if (message.SessionStatus is SessionStatus.Left or SessionStatus.Stopped)
        {
            OnSessionLeft();
        }
        else if (message.SessionStatus is SessionStatus.Joined)
        {
            // Other statuses are ignored here and do not change the player state.
            OnSessionJoined();
            // The joined session's content is on this device now: the applications and scenes services check it.
            if (_sessionConsumerService.Session is { } session)
            {
                SendMessage(new SessionContentUpdatedMessage(session.Application, session.Scenes ?? []));
            }
        }
    }
}
