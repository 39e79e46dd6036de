/*
 * Tracks the user's current session and drives joining, leaving, listing, creating and deleting
 * sessions through the sessions REST client and the notification hub client. Join sets Session,
 * announces Joining, connects notifications and then either announces Joined or clears Session,
 * while Leave marks _isLeaving and disconnects. Messenger messages about hub status finish the
 * change: a Disconnected status clears Session and reports Left or Stopped according to
 * _isLeaving. Other messages keep per-client connection counts whose sums are exposed as totals.
 * Most operations return FluentResults errors instead of throwing, but GetSessions logs failures
 * and returns the sessions copied so far.
 */
using CommunityToolkit.Mvvm.Messaging;
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Communication.Constants;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Identity.Identity;
using Lorronix.Library.Sessions.Clients;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Messages;

namespace Lorronix.Library.Sessions.Services
{
    internal sealed class SessionConsumerService : ISessionConsumerService,
        IRecipient<SessionOrganizationConnectionListUpdatedMessage>,
        IRecipient<SessionConnectionStatusChangedMessage>,
        IRecipient<SessionConnectionListUpdatedMessage>,
        IRecipient<SessionClosedMessage>
    {
        /// <summary>
        /// Latest connection count per client id, compared ordinally. An update replaces that
        /// client's entry and the total is the sum: entries {a:3, b:2} give 5, and a later count of
        /// 1 for a gives 3.
        /// </summary>
        private readonly Dictionary<string, int> _currentOrganizationConnectionsByClient = new(StringComparer.Ordinal);
        private readonly Dictionary<string, int> _currentSessionConnectionsByClient = new(StringComparer.Ordinal);
        /// <summary>
        /// True from a Leave call until the Disconnected message is handled, null otherwise; it
        /// lets that handler report Left instead of Stopped.
        /// </summary>
        private bool? _isLeaving;

        private readonly IClaimsPrincipalProvider _claimsPrincipalProvider;
        private readonly ILogger<SessionConsumerService> _logger;
        private readonly IMessenger _messenger;
        private readonly IServiceProvider _serviceProvider;
        private readonly ISessionNotificationClient _sessionNotificationClient;
        private readonly IVersionProvider _versionProvider;

        public SessionConsumerService(
            IClaimsPrincipalProvider claimsPrincipalProvider,
            ILogger<SessionConsumerService> logger,
            IMessenger messenger,
            IServiceProvider serviceProvider,
            ISessionNotificationClient sessionNotificationClient,
            IVersionProvider versionProvider)
        {
            _claimsPrincipalProvider = claimsPrincipalProvider;
            _logger = logger;
            _messenger = messenger;
            _serviceProvider = serviceProvider;
            _sessionNotificationClient = sessionNotificationClient;
            _versionProvider = versionProvider;

            // Registers this instance for every IRecipient interface it implements, so it receives
            // messages from construction on.
            _messenger.RegisterAll(this);
        }

        public IndexSessionData? Session { get; set; }

        public bool IsInSession => Session != null;

        public bool CanJoin => !IsInSession;

        public bool CanLeave => IsInSession;

        /// <summary>
        /// These four counts stay null until the first accepted update message arrives.
        /// </summary>
        public int? CurrentOrganizationConnections { get; private set; }

        public int? CurrentSessionConnections { get; private set; }

        public int? MaxOrganizationConnections { get; private set; }

        public int? MaxSessionConnections { get; private set; }

        /// <summary>
        /// True only when the session has a non-empty user id that equals, ordinally, the user id
        /// of the current claims principal.
        /// </summary>
        public bool IsSessionOwner => !string.IsNullOrEmpty(Session?.UserId) &&
                                      Session.UserId.Equals(_claimsPrincipalProvider.ClaimsPrincipal.GetUserId(), StringComparison.Ordinal);

        /// <summary>
        /// Leaves any current session first, fetches the session by id, and then continues with the
        /// data overload; a failed fetch is returned as it is.
        /// </summary>
        public async Task<ResultBase> Join(string sessionId, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Start Join");

            if (IsInSession)
            {
                await Leave(cancellationToken);
            }

            var sessionResult = await GetSession(sessionId, cancellationToken);

            if (sessionResult.IsSuccess)
            {
                return await Join(sessionResult.Value, cancellationToken);
            }

            return sessionResult;
        }

        public async Task<ResultBase> Join(IndexSessionData session, CancellationToken cancellationToken)
        {
            // Session is set before the message so IsSessionOwner in the Joining status already
            // refers to the new session.
            this.Session = session;
            this._messenger.Send(new SessionStatusChangedMessage(session.SessionId, this.IsSessionOwner, SessionStatus.Joining));

            _logger.LogInformation("Joining session");

            var connectNotificationClientResult = await ConnectNotificationClient(session.SessionId, cancellationToken);

            if (connectNotificationClientResult.IsSuccess)
            {
                this._messenger.Send(new SessionStatusChangedMessage(session.SessionId, this.IsSessionOwner, SessionStatus.Joined));
            }
            else
            {
                // On connect failure Session is cleared so IsInSession and CanJoin reflect that no
                // session is active.
                this.Session = null;
            }

            return connectNotificationClientResult;
        }

        public async Task<ResultBase> Leave(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Start Leave session");

            // Set before disconnecting so that the Disconnected status handler reports Left for
            // this departure.
            this._isLeaving = true;
            var disconnectResult = await _sessionNotificationClient.Disconnect(cancellationToken);

            if (disconnectResult.IsSuccess)
            {
                this.Session = null;

                _logger.LogInformation("Session notifications disconnected");
            }
            else
            {
                // Resetting the flag on failure makes a later disconnect be reported as Stopped.
                this._isLeaving = null;
            }

            return disconnectResult;
        }

        /// <summary>
        /// ISessionsClient is resolved on each call because it is registered as transient. A
        /// ProblemDetails API error becomes an error carrying its Detail text, and any other
        /// exception becomes a generic error; both keep the exception as the cause.
        /// </summary>
        private async Task<Result<IndexSessionData>> GetSession(string sessionId, CancellationToken cancellationToken)
        {
            try
            {
                var sessionsClient = _serviceProvider.GetRequiredService<ISessionsClient>();
                var remoteSession = await sessionsClient.GetAsync(sessionId, _versionProvider.GetVersion().ToString(), cancellationToken);
                var session = CopySessionData(remoteSession);

                return Result.Ok(session);
            }
            catch (ApiException<ProblemDetails> exception)
            {
                return Result.Fail(new Error(exception.Result.Detail).CausedBy(exception));
            }
            catch (Exception exception)
            {
                return Result.Fail(new Error("Error retrieving session").CausedBy(exception));
            }
        }

        /// <summary>
        /// Any exception, cancellation included, is logged and not rethrown; a null response from
        /// the client yields an empty list.
        /// </summary>
        public async Task<IEnumerable<IndexSessionData>> GetSessions(CancellationToken cancellationToken)
        {
            List<IndexSessionData> sessions = [];
            
            try
            {
                var sessionsClient = _serviceProvider.GetRequiredService<ISessionsClient>();
                var remoteSessions = await sessionsClient.GetAllAsync(cancellationToken);

                if (remoteSessions != null)
                {
                    foreach (var remoteSession in remoteSessions)
                    {
                        var session = CopySessionData(remoteSession);

                        sessions.Add(session);
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Could not read sessions");
            }
          
            return sessions;
        }

        /// <summary>
        /// Turns an exception from Connect into a failed result so Join can treat it like any other
        /// failure.
        /// </summary>
        private async Task<ResultBase> ConnectNotificationClient(string sessionId, CancellationToken cancellationToken)
        {
            try
            {
                return await _sessionNotificationClient.Connect(sessionId, cancellationToken);
            }
            catch (Exception exception)
            {
                return Result.Fail(new Error("Could not connect with session notifications").CausedBy(exception));
            }
        }

        /// <summary>
        /// Maps the creation data to the client request model, turning a null Scenes list into an
        /// empty one. data.Application must not be null, because its members are read outside the
        /// try. On success the result carries the SessionId of the returned session.
        /// </summary>
        public async Task<Result<string>> Create(CreateSessionData data, CancellationToken cancellationToken)
        {
            List<Clients.Scene> scenes = [];

            if (data.Scenes != null)
            {
                foreach (var scene in data.Scenes)
                {
                    scenes.Add(new Clients.Scene
                    {
                        Identifier = scene.Identifier,
                        FileName = scene.FileName,
                        Name = scene.Name,
                        Version = scene.Version,
                    });
                }
            }
            
            var request = new SessionCreateRequestModel
            {
                SessionId = data.SessionId,
                Description = data.Description,
                Application = new Clients.Application
                {
                    Identifier = data.Application.Identifier,
                    Name = data.Application.Name,
                    Version = data.Application.Version,
                },
                Scenes = scenes,
                DefaultSceneIndex = data.DefaultSceneIndex
            };

            try
            {
                var sessionsClient = _serviceProvider.GetRequiredService<ISessionsClient>();
                var session = await sessionsClient.PostAsync(_versionProvider.GetVersion().ToString(), request, cancellationToken);

                return Result.Ok(session.SessionId);
            }
            catch (Exception error)
            {
                return Result.Fail(new Error("Error creating session").CausedBy(error));
            }
        }

        public Task<ResultBase> Delete(CancellationToken cancellationToken)
        {
            // With no current session this passes a null id on to the other overload.
            return Delete(Session?.SessionId, cancellationToken);
        }

        public async Task<ResultBase> Delete(string? sessionId, CancellationToken cancellationToken)
        {
            _logger.LogInformation("API -> DeleteSession: {SessionId}", sessionId);

            try
            {
                var sessionsClient = _serviceProvider.GetRequiredService<ISessionsClient>();
                await sessionsClient.DeleteAsync(sessionId, cancellationToken);

                return Result.Ok();
            }
            catch (Exception error)
            {
                return Result.Fail(new Error("Error deleting session").CausedBy(error));
            }
        }

        async void IRecipient<SessionConnectionStatusChangedMessage>.Receive(SessionConnectionStatusChangedMessage message)
        {
            // Id and ownership are captured before the switch because the Disconnected case clears
            // Session before sending its message.
            var sessionId = Session?.SessionId;
            var isOwner = this.IsSessionOwner;

            switch (message.Status)
            {
                case SessionConnectionStatus.Reconnecting:
                    _messenger.Send(new SessionStatusChangedMessage(sessionId, isOwner, SessionStatus.Joining, message.Exception));
                    break;
                case SessionConnectionStatus.Reconnected:
                    _messenger.Send(new SessionStatusChangedMessage(sessionId, isOwner, SessionStatus.Joined, message.Exception));

                    // After a reconnect the session is fetched again; if that fails the
                    // notification client is disconnected, and the fetched data is not stored
                    // either way.
                    var sessionResult = await GetSession(sessionId, CancellationToken.None);

                    if (!sessionResult.IsSuccess)
                    {
                        await _sessionNotificationClient.Disconnect(CancellationToken.None);
                    }

                    break;
                case SessionConnectionStatus.Disconnected:
                    var sessionStatus = SessionStatus.Stopped;

                    // Only a disconnect started by Leave is reported as Left, and the flag is
                    // cleared so the next one defaults to Stopped.
                    if (this._isLeaving == true)
                    {
                        sessionStatus = SessionStatus.Left;
                        this._isLeaving = null;
                    }

                    this.Session = null;

                    _messenger.Send(new SessionStatusChangedMessage(sessionId, isOwner, sessionStatus, message.Exception));
                    break;
            }
        }

        public void Receive(SessionOrganizationConnectionListUpdatedMessage message)
        {
            // Updates from ids that ClientIdNames.IsClient rejects are ignored and leave the
            // totals unchanged.
            if (!ClientIdNames.IsClient(message.ClientId))
            {
                return;
            }

            this._currentOrganizationConnectionsByClient[message.ClientId] = message.CurrentConnections;

            this.CurrentOrganizationConnections = this._currentOrganizationConnectionsByClient.Values.Sum();
            // The maximum is taken from the latest message as it is, not summed per client.
            this.MaxOrganizationConnections = message.MaxConnections;
        }

        public void Receive(SessionConnectionListUpdatedMessage message)
        {
            if (!ClientIdNames.IsClient(message.ClientId))
            {
                return;
            }

            this._currentSessionConnectionsByClient[message.ClientId] = message.CurrentConnections;
            
            this.CurrentSessionConnections = this._currentSessionConnectionsByClient.Values.Sum();
            this.MaxSessionConnections = message.MaxConnections;
        }

        async void IRecipient<SessionClosedMessage>.Receive(SessionClosedMessage message)
        {
            // _isLeaving is not set here, so if a Disconnected status follows it is reported as
            // Stopped rather than Left.
            await this._sessionNotificationClient.Disconnect(CancellationToken.None);
        }

        /// <summary>
        /// Always returns a new object; fields are copied only when the remote model is non-null
        /// with a non-empty SessionId, otherwise it keeps its defaults. Scenes stays null when the
        /// remote has none, and Application must be present in the remote model.
        /// </summary>
        private static IndexSessionData CopySessionData(SessionModel remoteSessionData)
        {
            var session = new IndexSessionData();

            if (remoteSessionData != null && !string.IsNullOrEmpty(remoteSessionData.SessionId))
            {
                session.SessionId = remoteSessionData.SessionId;
                session.NetworkingHostUrl = remoteSessionData.NetworkingHostUrl;
                session.MaxConnections = remoteSessionData.MaxConnections;
                session.Application = new ApplicationSessionData(
                    remoteSessionData.Application.Identifier,
                    remoteSessionData.Application.Name,
                    remoteSessionData.Application.Version);
                session.Scenes = remoteSessionData.Scenes?
                    .Select(s => new SceneSessionData(s.Identifier, s.FileName, s.Name, s.Version)).ToList();
                session.DefaultSceneIndex = remoteSessionData.DefaultSceneIndex;
                session.OrganizationId = remoteSessionData.OrganizationId;
                session.UserId = remoteSessionData.UserId;
                session.Date = remoteSessionData.Date.DateTime;
            }

            return session;
        }
    }
}
