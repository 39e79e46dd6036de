/*
 * Exposes NetworkChannel as a gRPC service on the endpoint routing table, so its Send and
 * Subscribe calls can be reached by clients.
 */
using Microsoft.AspNetCore.Builder;
using Networking.Protocols.Grpc.Server;

namespace Microsoft.AspNetCore.Routing;

public static class HubEndpointRouteBuilderExtensions
{
    public static void MapLorronixGrpcService(this IEndpointRouteBuilder endpoints)
    {
        endpoints.MapGrpcService<NetworkChannel>();
    }
}
