/*
 * Registers the gRPC listener as one shared instance under both its own type and IServerListener,
 * then adds the gRPC framework services.
 */
using Networking.Protocols.Socket.Server;
using Networking.Server.Abstractions.Listeners;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static void AddGrpcServerProtocol(this IServiceCollection services)
    {
        services.AddSingleton<GrpcServerListener>();
        // Resolving through the concrete registration makes both lookups return the same listener,
        // which ClientsMap takes by its concrete type to pass in new connections.
        services.AddSingleton<IServerListener>(provider => provider.GetRequiredService<GrpcServerListener>());
        services.AddGrpc();
    }
}
