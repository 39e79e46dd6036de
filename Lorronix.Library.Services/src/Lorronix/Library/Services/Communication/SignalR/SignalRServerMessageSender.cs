/*
 * Delivers messages through a SignalR hub, resolving the hub context from the service provider on
 * each send. The client method to invoke is read from the properties entry keyed
 * "SignalRMethodName", which must be present and non-null. Broadcasts go to all clients in a
 * single attempt. A single-connection send is retried up to MaxRetries times, with a RetryDelay
 * pause after each failure.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Lorronix.Library.Services.Communication.SignalR;

public abstract class SignalRServerMessageSender
{
    internal const int MaxRetries = 3;
    /// <summary>
    /// Multiplied by 1000 into milliseconds for Task.Delay; with the default of 1, each failed
    /// attempt waits one second.
    /// </summary>
    internal int RetryDelay { get; set; } = 1;//In seconds

    protected SignalRServerMessageSender()
    {
    }
}

public class SignalRServerMessageSender<THub> : SignalRServerMessageSender, IServerMessageSender
    where THub : Hub
{
    private readonly ILogger _logger;
    protected readonly IServiceProvider _serviceProvider;

    public SignalRServerMessageSender(ILogger logger, IServiceProvider serviceProvider)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
    }

    public async Task Send(object[] args, IDictionary<string, object?> properties, CancellationToken cancellationToken)
    {
        var hubContext = _serviceProvider.GetRequiredService<IHubContext<THub>>();
        await hubContext.Clients.All.SendCoreAsync(properties["SignalRMethodName"]!.ToString()!, args, cancellationToken);
    }

    public virtual async Task Send(string connectionId, object[] args, IDictionary<string, object?> properties, CancellationToken cancellationToken)
    {
        var hubContext = _serviceProvider.GetRequiredService<IHubContext<THub>>();

        // Trace with MaxRetries 3: success on the first attempt breaks out with 3 left. Three
        // failures log three warnings, wait three times and leave 0, which triggers the final
        // warning. A cancelled token makes Task.Delay throw, ending the loop.
        var pendingRetries = MaxRetries;

        while (pendingRetries > 0)
        {
            try
            {
                await hubContext.Clients.Client(connectionId).SendCoreAsync(properties["SignalRMethodName"]!.ToString()!, args, cancellationToken);
                break;
            }
            catch (Exception exception)
            {
                _logger.LogWarning(exception, "Client disconnected. Message not sent. Retries left {PendingRetries}", pendingRetries - 1);
                await Task.Delay(RetryDelay * 1000, cancellationToken);
            }
            pendingRetries--;
        }

        if (pendingRetries == 0)
        {
            _logger.LogWarning("Client disconnected. Message not sent.");
        }
    }
}
