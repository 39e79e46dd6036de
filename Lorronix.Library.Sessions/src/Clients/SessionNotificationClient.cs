/*
 * Bridges the sessions SignalR hub to the application messenger. Connect builds a hub client for
 * one session, registers handlers for three server methods and starts it; Disconnect removes those
 * handlers and stops it. Each server call and each connection state change of the hub client
 * becomes a message sent through IMessenger, so consumers never touch the hub directly. The
 * session identifier and access token are written into the shared SessionContext before the client
 * is created, and the SessionClosed handler reads the identifier back from there.
 */
using CommunityToolkit.Mvvm.Messaging;
using FluentResults;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Communication.SignalR;
using Lorronix.Library.Sessions.Configuration;
using Lorronix.Library.Sessions.Messages;
using Lorronix.Library.Sessions.Services;

namespace Lorronix.Library.Sessions.Clients;

internal sealed class SessionNotificationClient : ISessionNotificationClient
{
	#region CONSTANTS
	/// <summary>
	/// Hub method invoked by CloseSession. The other three names are server-to-client methods, and
	/// SubscribeToEvents and UnsubscribeToEvents must both use them so that the two sets pair up.
	/// </summary>
	internal const string CloseSessionMethodName = "CloseSession";

	public const string OrganizationConnectionListUpdatedMethodName = "OrganizationConnectionListUpdated";
	public const string SessionConnectionListUpdatedMethodName = "SessionConnectionListUpdated";
	public const string SessionClosedMethodName = "SessionClosed";
	#endregion

	#region ATTRIBUTES
	/// <summary>
	/// Replaced with a new client by every BuildConnection. It is null before the first connect,
	/// which IsConnected and CloseSession treat as not connected.
	/// </summary>
	private IHubClient _hubClient;
	private readonly IHubClientFactory _hubClientFactory;
	private readonly ILogger<SessionNotificationClient> _logger;
	private readonly IMessenger _messenger;
	private readonly IServiceProvider _serviceProvider;
	private readonly ISessionHubBaseAddressProvider _sessionHubBaseAddressProvider;
	private readonly SessionCommunicationOptions _sessionCommunicationOptions;
	private readonly SessionContext _sessionContext;
	private readonly SessionServiceOptions _sessionServiceOptions;
	#endregion

	#region PROPERTIES
	public bool IsConnected => _hubClient?.IsConnected ?? false;
	#endregion

	#region BUILDER
	public SessionNotificationClient(
		IHubClientFactory hubClientFactory,
		ILogger<SessionNotificationClient> logger,
		IMessenger messenger,
		IOptions<SessionCommunicationOptions> sessionCommunicationOptionsAccessor,
		IOptions<SessionContext> sessionContextAccessor,
		IOptions<SessionServiceOptions> sessionServiceOptionsAccessor,
		IServiceProvider serviceProvider,
		ISessionHubBaseAddressProvider sessionHubBaseAddressProvider)
	{
		_hubClientFactory = hubClientFactory;
		_logger = logger;
		_messenger = messenger;
		_serviceProvider = serviceProvider;
		_sessionHubBaseAddressProvider = sessionHubBaseAddressProvider;

		_sessionCommunicationOptions = sessionCommunicationOptionsAccessor.Value;
		_sessionContext = sessionContextAccessor.Value;
		_sessionServiceOptions = sessionServiceOptionsAccessor.Value;
	}
	#endregion

	#region METHODS
	public async Task<ResultBase> Connect(string sessionId, CancellationToken cancellationToken)
	{
		// Refuses a second connect while a hub client is live, so the existing client and its
		// handlers are not replaced under a running connection.
		if (IsConnected)
		{
			_logger.LogError("Session notifications were already connected");
			return Result.Fail("Session notifications were already connected");
		}

		_logger.LogInformation("Start connection");

		await BuildConnection(sessionId, cancellationToken);

		return await Connect(cancellationToken);
	}

	/// <summary>
	/// Relies on _hubClient already having been built by BuildConnection. Handlers are registered
	/// before Start so that server calls arriving as soon as the connection opens are handled.
	/// </summary>
	public async Task<ResultBase> Connect(CancellationToken cancellationToken)
	{
		SubscribeToEvents(_hubClient);

		await _hubClient.Start(cancellationToken);

		bool connected = _hubClient.IsConnected;
		// Success is read from IsConnected after Start returns; an exception from Start propagates
		// to the caller instead. A client that did not reach the connected state keeps no method
		// handlers.
		if (!connected)
		{
			UnsubscribeToEvents(_hubClient);
		}

		return connected ? Result.Ok() : Result.Fail("Error connecting");
	}

	public async Task<ResultBase> Disconnect(CancellationToken cancellationToken)
	{
		_logger.LogInformation("Trying to disconnect session notifications...");

		if (IsConnected)
		{
			try
			{
				// Handlers are removed before Stop so that no server message is dispatched during
				// shutdown. OnDisconnected is not detached here, because OnHubDisconnected removes
				// itself when it runs.
				UnsubscribeToEvents(_hubClient);

				await _hubClient.Stop(cancellationToken);
				_hubClient.OnConnected -= OnHubConnected;
				_hubClient.OnConnectionReestablishing -= OnHubConnectionReestablishing;
				_hubClient.OnConnectionReestablished -= OnHubConnectionReestablished;

				_logger.LogInformation("Session notifications successfully disconnected");
				return Result.Ok();
			}
			catch (Exception ex)
			{
				// Any failure while unsubscribing or stopping becomes a failed result rather than
				// an exception. In that case the three state event handlers stay attached, since
				// the lines that detach them are skipped.
				_logger.LogError(ex, "Error disconnecting");
				return Result.Fail("Error disconnecting");
			}
		}
		else
		{
			_logger.LogWarning("Session notifications were already disconnected");
			return Result.Fail("Session notifications were already disconnected");
		}
	}

	public async Task<ResultBase> CloseSession(string sessionId, CancellationToken cancellationToken)
	{
		_logger.LogInformation("Close session: {SessionId}", sessionId);

		bool closed = false;
		// Sends only over a live connection. sessionId is used just for logging, because the hub
		// call passes no arguments.
		if (_hubClient?.IsConnected ?? false)
		{
			await _hubClient.Send(CloseSessionMethodName, cancellationToken);
			closed = true;
		}

		return closed ? Result.Ok() : Result.Fail("Error closing session");
	}

	private void RaiseOrganizationConnectionListUpdated(string clientId, int currentConnections, int maxConnections)
	{
		_logger.LogInformation("Organization connection list updated: [ClientId = {ClientId}] [CurrentConnections = {CurrentConnections}] [MaxConnections = {MaxConnections}]", clientId, currentConnections, maxConnections);
		_messenger.Send(new SessionOrganizationConnectionListUpdatedMessage(clientId, currentConnections, maxConnections));
	}

	private void RaiseSessionConnectionListUpdated(string clientId, int currentConnections, int maxConnections)
	{
		_logger.LogInformation("Session connection list updated: [ClientId = {ClientId}] [CurrentConnections = {CurrentConnections}] [MaxConnections = {MaxConnections}]", clientId, currentConnections, maxConnections);
		_messenger.Send(new SessionConnectionListUpdatedMessage(clientId, currentConnections, maxConnections));
	}

	private void RaiseSessionClosed(string sessionId)
	{
		_logger.LogInformation("Another user has stopped the session: {SessionId}", sessionId);
		_messenger.Send(new SessionClosedMessage(sessionId));
	}

	private async Task BuildConnection(string sessionId, CancellationToken cancellationToken)
	{
		_logger.LogDebug("Building connection");

		// Written before the hub client is created, so the shared context holds this session's
		// identifier and token. The SessionClosed handler later reads the identifier from here.
		_sessionContext.SessionId = sessionId;
		_sessionContext.Token = _sessionCommunicationOptions.AccessTokenProvider.Invoke(_serviceProvider);

		// The relative HubEndpoint is resolved against the base address by standard Uri rules, so
		// a base path without a trailing slash loses its last segment.
		_hubClient = _hubClientFactory.Create(
			Constants.SessionsHubConnectionName,
			new Uri(_sessionHubBaseAddressProvider.Get(), new Uri(_sessionServiceOptions.HubEndpoint, UriKind.Relative)));

		// Connection state events are wired before Initialize, so a state change raised during
		// initialization still reaches the messenger.
		_hubClient.OnConnected += OnHubConnected;
		_hubClient.OnConnectionReestablishing += OnHubConnectionReestablishing;
		_hubClient.OnConnectionReestablished += OnHubConnectionReestablished;
		_hubClient.OnDisconnected += OnHubDisconnected;

		await _hubClient.Initialize(cancellationToken);
	}

	private void OnHubConnected(object sender, Communication.SignalR.Events.ConnectedEventArgs e)
	{
		_messenger.Send(new SessionConnectionStatusChangedMessage(
			transport: e.Transport,
			status: SessionConnectionStatus.Connected));
	}

	private void OnHubConnectionReestablishing(object sender, Communication.SignalR.Events.ConnectionReestablishingEventArgs e)
	{
		// No transport is reported while the connection is being reestablished.
		_messenger.Send(new SessionConnectionStatusChangedMessage(
			transport: null,
			status: SessionConnectionStatus.Reconnecting));
	}

	private void OnHubConnectionReestablished(object sender, Communication.SignalR.Events.ConnectionReestablishedEventArgs e)
	{
		_messenger.Send(new SessionConnectionStatusChangedMessage(
			transport: e.Transport,
			status: SessionConnectionStatus.Reconnected));
	}

	/// <summary>
	/// Detaches itself from the sender, so each built client reports at most one Disconnected
	/// message. The exception, if any, is forwarded to listeners.
	/// </summary>
	private void OnHubDisconnected(object sender, Communication.SignalR.Events.DisconnectedEventArgs e)
	{
		(sender as IHubClient).OnDisconnected -= OnHubDisconnected;
		_messenger.Send(new SessionConnectionStatusChangedMessage(
			transport: null,
			status: SessionConnectionStatus.Disconnected,
			exception: e.Exception));
	}

	private void SubscribeToEvents(IHubClient hubClient)
	{
		// Each handler casts positional arguments in the same order as parameterTypes: a string,
		// then two ints. The two lists must change together.
		hubClient.On(
			method: OrganizationConnectionListUpdatedMethodName,
			parameterTypes: [typeof(string), typeof(int), typeof(int)],
			handler: data =>
			{
				string clientId = (string)data[0];
				int currentConnections = (int)data[1];
				int maxConnections = (int)data[2];

				RaiseOrganizationConnectionListUpdated(clientId, currentConnections, maxConnections);
				return Task.CompletedTask;
			});
		hubClient.On(
			method: SessionConnectionListUpdatedMethodName,
			parameterTypes: [typeof(string), typeof(int), typeof(int)],
			handler: data =>
			{
				string clientId = (string)data[0];
				int currentConnections = (int)data[1];
				int maxConnections = (int)data[2];

				RaiseSessionConnectionListUpdated(clientId, currentConnections, maxConnections);
				return Task.CompletedTask;
			});
		// SessionClosed arrives without arguments, so the session identifier comes from the
		// context set in BuildConnection.
		hubClient.On(
			method: SessionClosedMethodName,
			parameterTypes: [],
			handler: _ =>
			{
				RaiseSessionClosed(_sessionContext.SessionId);
				return Task.CompletedTask;
			});
	}

	/// <summary>
	/// Removes handlers by method name only, mirroring the three names registered in
	/// SubscribeToEvents.
	/// </summary>
	private static void UnsubscribeToEvents(IHubClient hubClient)
	{
		hubClient.Remove(OrganizationConnectionListUpdatedMethodName);
		hubClient.Remove(SessionConnectionListUpdatedMethodName);
		hubClient.Remove(SessionClosedMethodName);
	}
	#endregion
}
