using CommunityToolkit.Mvvm.Messaging;

using Lorronix.Applications.State;
using Lorronix.Library.Sessions.Services;

namespace Lorronix.Applications.Sessions.State;

/// <summary>
/// Serves as a base class for <see cref="IPlayerStateProvider"/> implementations,
/// providing common functionality for managing player state transitions and messaging.
/// </summary>
public abstract class BasePlayerStateProvider : IPlayerStateProvider
{
    private bool _canEdit;

    private readonly IMessenger _messenger;
    private readonly ISessionService _sessionService;

    /// <summary>
    /// Gets a value indicating whether editing of assets is allowed in the current state.
    /// </summary>
    public bool CanEdit
    {
        get => _canEdit;
        // Only the session join and leave hooks change this after construction; derived classes
        // call them rather than setting it.
        private set
        {
            _canEdit = value;
            // The message is sent on every assignment, even when the value is unchanged.
            SendMessage(new PlayerStateChangedMessage(CanEdit));
        }
    }

    /// <summary>
    /// Sends a message of the specified type using the messenger instance.
    /// </summary>
    /// <typeparam name="TMessage">The type of message to send.</typeparam>
    /// <param name="message">The message instance to be sent. Cannot be null.</param>
    protected void SendMessage<TMessage>(TMessage message) where TMessage : class =>
        _messenger.Send(message);

    /// <summary>
    /// Initializes a new instance of the <see cref="BasePlayerStateProvider"/> class.
    /// </summary>
    protected BasePlayerStateProvider(IMessenger messenger, ISessionService sessionService)
    {
        _messenger = messenger;
        _sessionService = sessionService;

        // RegisterAll hooks up any message handlers declared by the derived class, so this must
        // happen before CanEdit is set below.
        _messenger.RegisterAll(this);

        // Assigning through the property broadcasts a PlayerStateChangedMessage during
        // construction, so listeners learn the starting state.
        CanEdit = !sessionService.IsInSession;
    }

    /// <inheritdoc/>
    public bool CanEditApplication(string identifier) => !_sessionService.IsInSession ||
        !_sessionService.Session!.Application.Identifier.Equals(identifier, StringComparison.Ordinal);

    /// <summary>
    /// Represents the actions to be taken when a user successfully joins a session.
    /// </summary>
    protected void OnSessionJoined() => CanEdit = false;

    /// <summary>
    /// Handles the user leaving a session, updating the CanEdit property to allow editing.
    /// </summary>
    protected void OnSessionLeft() => CanEdit = true;
}
