using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorronix.Library.Serialization;

namespace Lorronix.Applications.Server;

/// <summary>
/// Represents the abstract base class for a server message sender service.
/// </summary>
public abstract class ServerMessageSenderService : IServerMessageSenderService
{
    internal const int MaxRetries = 3;

    /// <summary>
    /// Gets or sets the delay in seconds between message retry attempts.
    /// </summary>
    /// <remarks>
    /// This property determines the interval, in seconds, that the server service waits
    /// before attempting to resend a message after a failure.
    /// </remarks>
    internal static int RetryDelay { get; set; } = 1;

    /// <summary>
    /// Asynchronously sends data to all connected clients.
    /// </summary>
    /// <typeparam name="T">The type of the data to be sent.</typeparam>
    /// <param name="data">The data to be sent to all connected clients.</param>
    /// <param name="cancellationToken">A cancellation token to observe while waiting for the task to complete.</param>
    /// <returns>A task that represents the asynchronous operation of sending data.</returns>
    public abstract Task SendAsync<T>(T data, CancellationToken cancellationToken);

    /// <summary>
    /// Sends data asynchronously to a specified client identified by connectionId.
    /// </summary>
    /// <typeparam name="T">The type of the data being sent.</typeparam>
    /// <param name="connectionId">The unique identifier of the client connection to which the data will be sent.</param>
    /// <param name="data">The data to send to the client.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation if needed.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public abstract Task SendAsync<T>(string connectionId, T data, CancellationToken cancellationToken);
}

/// <summary>
/// Provides methods for sending messages to clients from the server using SignalR.
/// </summary>
/// <typeparam name="THub">The type of the SignalR Hub used by the server.</typeparam>
/// <remarks>
/// This class implements the <see cref="IServerMessageSenderService"/> interface and enables
/// sending messages asynchronously to either all clients or a specific client identified by
/// a connection ID. Messages are serialized into a JSON-wrapped format before being sent.
/// Proper error handling and retry logic are embedded for certain scenarios.
/// </remarks>
public class ServerMessageSenderService<THub> : ServerMessageSenderService where THub : Hub
{
    private readonly ILogger<ServerMessageSenderService<THub>> _logger;
    private readonly IServerServiceProviderAccessor _serviceProviderAccessor;
    private readonly IServerStatus _serverStatus;
    
    protected ISerializer Serializer { get; }

    public ServerMessageSenderService(ILogger<ServerMessageSenderService<THub>> logger,
        IServerServiceProviderAccessor serviceProviderAccessor, IServerStatus serverStatus,
        ISerializationService serializationService)
    {
        _logger = logger;
        _serviceProviderAccessor = serviceProviderAccessor;
        _serverStatus = serverStatus;
        Serializer = serializationService.GetJsonSerializer();
    }

    public override async Task SendAsync<T>(T data, CancellationToken cancellationToken)
    {
        // The broadcast makes a single attempt, and any exception from the hub propagates to the
        // caller.
        await SafeSend(hubContext =>
        {
            var content = Serializer.Serialize(data);
            return hubContext.Clients.All.SendAsync(
                nameof(IClientMessageHandler.Query), content!, cancellationToken);
        });
    }

    public override async Task SendAsync<T>(string connectionId, T data, CancellationToken cancellationToken)
    {
        await SafeSend(async hubContext =>
        {
            // With MaxRetries = 3 and RetryDelay = 1, there are at most three attempts, each
            // failure followed by a 1000 ms wait, so up to about 3 seconds of waiting in total.
            var retries = MaxRetries;
            while (retries > 0)
            {
                // Serialization sits outside the try, so a serialization exception is not retried
                // and propagates to the caller.
                var dataStr = Serializer.Serialize(data);
                try
                {
                    await hubContext.Clients.Client(connectionId).SendAsync(
                        nameof(IClientMessageHandler.Query), dataStr!, cancellationToken);
                    return;
                }
                catch (Exception wrapper)
                {
                    // The log entry includes the serialized payload and the number of attempts
                    // remaining after this one.
                    _logger.LogWarning(wrapper, "Client disconnected. Message not sent: {Message}. Retries left {PendingRetries}", dataStr, retries - 1);
                    // If the token is cancelled, Task.Delay throws OperationCanceledException,
                    // which ends the retry loop and propagates out of SafeSend.
                    await Task.Delay(RetryDelay * 1000, cancellationToken);
                }

                retries--;
            }

            // Reached only after every attempt has failed; the method still completes without
            // throwing.
            _logger.LogWarning("Client disconnected. Message not sent.");
        });
    }

    /// <summary>
    /// Runs the callback only while the server status is Started. In any other state it logs an
    /// error and completes normally without throwing, so callers cannot tell a skipped send from a
    /// delivered one.
    /// </summary>
    protected async Task SafeSend(Func<IHubContext<THub>, Task> callback)
    {
        if (_serverStatus.Status == ServerStatus.Started)
        {
            // The hub context is resolved from the accessor's provider on every send, and only
            // after the status check has passed.
            var hubContext = _serviceProviderAccessor.ServiceProvider.GetRequiredService<IHubContext<THub>>();
            await callback.Invoke(hubContext);
        }
        else
        {
            _logger.LogError("Message could not be sent, server status: {Status}", _serverStatus.Status);
        }
    }
}
