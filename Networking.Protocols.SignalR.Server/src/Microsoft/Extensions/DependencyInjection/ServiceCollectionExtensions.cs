using Microsoft.Extensions.Configuration;
using Networking.Protocols.SignalR.Server;
using Networking.Server.Abstractions.Listeners;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the SignalR listener; AddSignalR with NetworkingHubFilter comes from the host.
    /// </summary>
    public static IServiceCollection AddSignalRServerProtocol(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton<SignalRServerListener>();
        services.AddSingleton<IServerListener>(provider => provider.GetRequiredService<SignalRServerListener>());
        return services;
    }
}
