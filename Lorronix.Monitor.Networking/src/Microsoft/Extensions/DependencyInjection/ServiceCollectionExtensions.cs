namespace Microsoft.Extensions.DependencyInjection;

using Microsoft.Extensions.DependencyInjection.Extensions;
using Lorronix.Monitor.Networking;

/// <summary>
/// Extension methods concerning <see cref="ServiceCollection"/>.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds the networking server.
    /// </summary>
    /// <param name="services">The services to add to.</param>
    public static void AddMonitorNetworkingServer(this IServiceCollection services)
    {
        // Registered as a singleton, so every consumer shares one instance and its running host
        // and pending-dispose state.
        services.AddSingleton<INetworkingServer, NetworkingServer>();
    }
}
