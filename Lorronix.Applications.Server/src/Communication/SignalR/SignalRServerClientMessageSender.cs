/*
 * Delivers client messages over SignalR to the members of the Unity group, resolving the hub
 * context from the service provider on each send. The second overload skips the given connection
 * ids.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorronix.Library.Services.Communication.SignalR;

namespace Lorronix.Applications.Server.Communication.SignalR;

public class SignalRServerClientMessageSender<THub> : SignalRServerMessageSender<THub>, IServerClientMessageSender where THub : Hub
{
    public SignalRServerClientMessageSender(ILogger<SignalRServerClientMessageSender<THub>> logger, IServiceProvider serviceProvider)
        : base(logger, serviceProvider)
    {
    }

    async Task IServerClientMessageSender.Send(object[] args, IDictionary<string, object> properties, CancellationToken cancellationToken)
    {
        // The hub method name comes from the SignalRMethodName property, which must be present or
        // the indexer throws KeyNotFoundException; the args array becomes the method's argument
        // list.
        await _serviceProvider.GetRequiredService<IHubContext<THub>>().Clients.Group("Unity").SendCoreAsync(properties["SignalRMethodName"].ToString()!, args, cancellationToken);
    }

    async Task IServerClientMessageSender.Send(IEnumerable<string> excludedConnectionIds, object[] args, IDictionary<string, object> properties, CancellationToken cancellationToken)
    {
        await _serviceProvider.GetRequiredService<IHubContext<THub>>().Clients.GroupExcept("Unity", excludedConnectionIds).SendCoreAsync(properties["SignalRMethodName"].ToString()!, args, cancellationToken);
    }
}
