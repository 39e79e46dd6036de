/*
 * Coordinates the client's sessions: it fetches them from the sessions API, creates and deletes
 * them, and tracks the one session currently joined. Fetched models pass through SessionMapper and
 * then through every index data processor in ascending Weight order. Modes are kept in step
 * through ISessionModeService: stored on create, removed on delete, and pruned to the ids that
 * GetAllSessions returns. A close message is re-sent as a Stopped status, which clears Session and
 * calls OnSessionStopped. Get, GetAllSessions, Create, Delete and Join log exceptions and return
 * failed results; Leave lets them through.
 */
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Identity.Identity;
using Lorronix.Library.Sessions.Clients;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Mappers;
using Lorronix.Library.Sessions.Messages;
using CommunityToolkit.Mvvm.Messaging;

namespace Lorronix.Library.Sessions.Services;

public class SessionService : ISessionService,
    IRecipient<SessionStatusChangedMessage>,
    IRecipient<SessionClosedMessage>

{
    private readonly IClaimsPrincipalProvider _claimsPrincipalProvider;
    private readonly IEnumerable<ISessionIndexDataProcessor> _sessionIndexDataProcessors;
    private readonly ILogger<SessionService> _logger;
    protected readonly IMessenger _messenger;
    protected readonly IServiceProvider _serviceProvider;
    private readonly ISessionConsumerService _sessionConsumerService;
    private readonly ISessionModeService _sessionModeService;
    private readonly IVersionProvider _versionProvider;
    private readonly SessionMapper _sessionMapper;

    /// <summary>
    /// Set only by a successful Join. Cleared by a successful Leave or by a Stopped status for its
    /// id. Null means no session is joined.
    /// </summary>
    public IndexSessionData Session { get; private set; }
    public bool IsInSession => Session != null;

    public int? CurrentConnections => _sessionConsumerService.CurrentSessionConnections;
    public int? CurrentOrganizationConnections => _sessionConsumerService.CurrentOrganizationConnections;
    public int? MaxOrganizationConnections => _sessionConsumerService.MaxOrganizationConnections;

    public SessionService(
        IClaimsPrincipalProvider claimsPrincipalProvider,
        IEnumerable<ISessionIndexDataProcessor> sessionIndexDataProcessors,
        ILogger<SessionService> logger,
        IMessenger messenger,
        IServiceProvider serviceProvider,
        ISessionConsumerService sessionConsumerService,
        ISessionModeService sessionModeService,
        IVersionProvider versionProvider,
        SessionMapper sessionMapper)
    {
        _claimsPrincipalProvider = claimsPrincipalProvider;
        _logger = logger;
        _messenger = messenger;
        _serviceProvider = serviceProvider;
        _sessionConsumerService = sessionConsumerService;
        _sessionModeService = sessionModeService;
        _versionProvider = versionProvider;
        _sessionMapper = sessionMapper;

        var sessionIndexDataProcessorsList = new List<ISessionIndexDataProcessor>();
        // OrderBy is stable, so processors with equal Weight keep their registration order. The
        // sorted list is built once here, not on every call.
        sessionIndexDataProcessorsList.AddRange(sessionIndexDataProcessors.OrderBy(p => p.Weight));
        _sessionIndexDataProcessors = sessionIndexDataProcessorsList;

        // Registers this instance for every IRecipient interface it implements, so both Receive
        // methods get messages from here on.
        messenger.RegisterAll(this);
    }

    public async Task<Result<IndexSessionData>> Get(string sessionId, CancellationToken cancellationToken)
    {
        // Result.Try turns any exception thrown inside the delegate into a failed result, built by
        // the handler below.
        var tryResult = await Result.Try((Func<Task<Result<IndexSessionData>>>)(async () =>
        {
            var sessionsClient = _serviceProvider.GetRequiredService<ISessionsClient>();
            var apiVersion = _versionProvider.GetVersion().ToString();
            var sessionModel = await sessionsClient.GetAsync(sessionId, apiVersion, cancellationToken);

            var sessionData = _sessionMapper.SessionModelToIndexSessionData(sessionModel);

            // All processors work on the same object, so each one sees the changes made by the
            // processors before it.
            foreach (var processor in _sessionIndexDataProcessors)
            {
                processor.Process(sessionData);
            }

            return Result.Ok(sessionData);
        }),
        exception =>
        {
            LogUnhandledError(exception);
            // A problem details API error supplies its Detail text as the message, and any other
            // exception supplies its own Message. Both keep the exception as the cause.
            if (exception is ApiException<ProblemDetails> apiException)
            {
                return new Error(apiException.Result.Detail).CausedBy(apiException);
            }
            return new Error(exception.Message).CausedBy(exception);
        });

        return tryResult;
    }

    public async Task<Result<IEnumerable<IndexSessionData>>> GetAllSessions(bool onlyCreatedByCurrentUser, CancellationToken cancellationToken)
    {
        var tryResult = await Result.Try((Func<Task<Result<IEnumerable<IndexSessionData>>>>)(async () =>
        {
            var sessionsClient = _serviceProvider.GetRequiredService<ISessionsClient>();
            var sessionsModel = await sessionsClient.GetAllAsync(cancellationToken);

            // ToArray maps each model once, so the same objects are processed below and returned.
            IEnumerable<IndexSessionData> sessions = sessionsModel.Select(r => _sessionMapper.SessionModelToIndexSessionData(r)).ToArray();

            if (onlyCreatedByCurrentUser)
            {
                // Sessions without a UserId are left out. The comparison is ordinal, so ids that
                // differ only in case do not match.
                var currentUserId = _claimsPrincipalProvider.ClaimsPrincipal.GetUserId(); 
                sessions = sessions.Where(s => !string.IsNullOrEmpty(s.UserId) && string.Equals(currentUserId, s.UserId, StringComparison.Ordinal));
            }

            foreach (var sessionData in sessions)
            {
                foreach (var processor in _sessionIndexDataProcessors)
                {
                    processor.Process(sessionData);
                }
            }

            // The ids are taken after the user filter, so a filtered call also removes stored
            // modes for sessions created by other users.
            var sessionIds = sessions.Select(s => s.SessionId).ToArray();
            await _sessionModeService.RemoveIfNotInCollection(sessionIds, cancellationToken);

            return Result.Ok(sessions);
        }),
        exception =>
        {
            LogUnhandledError(exception);
            return new Error(exception.Message).CausedBy(exception);
        });

        return tryResult;
    }

    public virtual async Task<Result<string>> Create(CreateSessionData sessionData, CancellationToken cancellationToken)
    {
        // The request always carries an empty scene list; only the id, description, application
        // and default scene index come from sessionData.
        var sessionCreateRequestModel = new SessionCreateRequestModel()
        {
            SessionId = sessionData.SessionId,
            Description = sessionData.Description,
            Application = new Clients.Application()
            {
                Identifier = sessionData.Application.Identifier,
                Name = sessionData.Application.Name,
                Version = sessionData.Application.Version
            },
            Scenes = new List<Scene>(),
            DefaultSceneIndex = sessionData.DefaultSceneIndex
        };

        try
        {
            var client = _serviceProvider.GetRequiredService<ISessionsClient>();
            var apiVersion = _versionProvider.GetVersion().ToString();
            var response = await client.PostAsync(apiVersion, sessionCreateRequestModel, cancellationToken);

            // The mode is stored under the id the server returns. If this write throws, the catch
            // reports a failure even though the server call already succeeded.
            await _sessionModeService.Add(response.SessionId, sessionData.Mode, cancellationToken);

            return Result.Ok(response.SessionId);
        }
        catch (Exception ex)
        {
            LogUnhandledError(ex);
            return Result.Fail(new Error("Error creating session").CausedBy(ex));
        }
    }

    public async Task<ResultBase> Delete(string sessionId, CancellationToken cancellationToken)
    {
        var tryResult = await Result.Try((Func<Task<Result>>)(async () =>
        {
            // The stored mode is removed only after the consumer service reports a successful
            // delete. Merge wraps that outcome, errors included, into a Result.
            var deleteResult = await _sessionConsumerService.Delete(sessionId, cancellationToken);

            if (deleteResult.IsSuccess)
            {
                await _sessionModeService.Remove(sessionId, cancellationToken);
            }

            return Result.Merge(deleteResult);
        }),
        exception =>
        {
            LogUnhandledError(exception);
            return new Error(exception.Message).CausedBy(exception);
        });

        return tryResult;
    }

    public async Task<ResultBase> Join(IndexSessionData session, CancellationToken cancellationToken)
    {
        try
        {
            // Session is set only on success and before OnSessionJoined runs, so the hook already
            // sees IsInSession as true.
            var joinResult = await _sessionConsumerService.Join(session, cancellationToken);
            if (joinResult.IsSuccess)
            {
                Session = session;
                OnSessionJoined(session);
            }

            return joinResult;
        }
        catch (Exception ex)
        {
            LogUnhandledError(ex);
            return Result.Fail(new Error("Could not connect with session notifications").CausedBy(ex));
        }
    }

    public async Task<ResultBase> Leave(CancellationToken cancellationToken)
    {
        // Leaving while not joined succeeds without calling the consumer service.
        if (!IsInSession) return Result.Ok();

        var leaveResult = await _sessionConsumerService.Leave(cancellationToken);
        if (leaveResult.IsSuccess)
        {
            // The hook runs before Session is cleared, so it receives the session being left. If
            // leaving fails, Session stays set.
            OnSessionLeft(Session);
            Session = null;
        }

        return leaveResult;
    }

    private void LogUnhandledError(Exception e)
    {
        _logger.LogError(e, "Unhandled error");
    }

    public virtual bool IsSessionOwner(IndexSessionData session)
    {
        var userId = _claimsPrincipalProvider.ClaimsPrincipal.GetUserId();
        // A null session, or one with no UserId, is never owned. The match against the current
        // user's id is ordinal.
        return !string.IsNullOrEmpty(session?.UserId) && session.UserId.Equals(userId, StringComparison.Ordinal);
    }

    public void Receive(SessionStatusChangedMessage message)
    {
        // Only a Stopped status for the joined session's id counts, and the hook takes its owner
        // flag from the message.
        if (IsInSession && message.SessionId.Equals(Session.SessionId, StringComparison.Ordinal) && message.SessionStatus == SessionStatus.Stopped)
        {
            OnSessionStopped(Session, message.IsSessionOwner);
            Session = null;
        }
    }

    void IRecipient<SessionClosedMessage>.Receive(SessionClosedMessage message)
    {
        // Turns a close into a Stopped status message, handled by Receive above. It is ignored
        // when no session is joined.
        if (!IsInSession) return;
        // Send delivers synchronously, so Session is already cleared by the time this call
        // returns.
        _messenger.Send(new SessionStatusChangedMessage(Session.SessionId, IsSessionOwner(Session), SessionStatus.Stopped));
    }

    /// <summary>
    /// Hooks for derived classes; the base implementations do nothing.
    /// </summary>
    protected virtual void OnSessionJoined(IndexSessionData sessionData)
    {
    }

    protected virtual void OnSessionLeft(IndexSessionData sessionData)
    {
    }

    protected virtual void OnSessionStopped(IndexSessionData sessionData, bool isSessionOwner)
    {
    }
}
