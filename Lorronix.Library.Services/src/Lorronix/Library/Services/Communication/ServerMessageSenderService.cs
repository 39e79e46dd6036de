/*
 * Fans each send out to every registered IServerMessageSender, and offers generic helpers that
 * wrap a single payload. The service awaits the channels one after another in enumeration order. A
 * slow channel therefore delays the next one, and an exception from one channel stops the
 * remaining channels from being called. With no registered senders, a send completes without doing
 * anything. The helpers build a one-element argument array and a fresh, empty properties
 * dictionary with ordinal keys.
 */
namespace Lorronix.Library.Services.Communication;

public class ServerMessageSenderService : IServerMessageSenderService
{
    private readonly IEnumerable<IServerMessageSender> _serverMessageSenders;

    public ServerMessageSenderService(IEnumerable<IServerMessageSender> serverMessageSenders)
    {
        _serverMessageSenders = serverMessageSenders;
    }

    /// <summary>
    /// The same args and properties objects are handed to each channel in turn.
    /// </summary>
    public virtual async Task Send(object[] args, IDictionary<string, object?> properties, CancellationToken cancellationToken)
    {
        foreach (var serverMessageSender in _serverMessageSenders)
        {
            await serverMessageSender.Send(args, properties, cancellationToken);
        }
    }

    public virtual async Task Send(string connectionId, object[] args, IDictionary<string, object?> properties, CancellationToken cancellationToken)
    {
        foreach (var serverMessageSender in _serverMessageSenders)
        {
            await serverMessageSender.Send(connectionId, args, properties, cancellationToken);
        }
    }
}

public static class ServerMessageSenderExtensions
{
    /// <summary>
    /// Example: calling Send with the value 42 forwards args [42] and an empty property bag.
    /// </summary>
    public static async Task Send<T>(this IServerMessageSender sender, T data, CancellationToken cancellationToken)
    {
        await sender.Send([data], new Dictionary<string, object?>(StringComparer.Ordinal), cancellationToken);
    }

    public static async Task Send<T>(this IServerMessageSender sender, string connectionId, T data, CancellationToken cancellationToken)
    {
        await sender.Send(connectionId, [data], new Dictionary<string, object?>(StringComparer.Ordinal), cancellationToken);
    }
}

public static class ServerMessageSenderServiceExtensions
{
    public static async Task Send<T>(this IServerMessageSenderService sender, T data, CancellationToken cancellationToken)
    {
        await sender.Send([data], new Dictionary<string, object?>(StringComparer.Ordinal), cancellationToken);
    }

    public static async Task Send<T>(this IServerMessageSenderService sender, string connectionId, T data, CancellationToken cancellationToken)
    {
        await sender.Send(connectionId, [data], new Dictionary<string, object?>(StringComparer.Ordinal), cancellationToken);
    }
}
