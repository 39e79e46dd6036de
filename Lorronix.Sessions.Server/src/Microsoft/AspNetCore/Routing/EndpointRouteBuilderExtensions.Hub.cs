using Keycloak.AuthServices.Authorization;
using Microsoft.AspNetCore.SignalR;
using Lorronix.Sessions.Server.Communication;

namespace Microsoft.AspNetCore.Routing;

/// <summary>
/// This class holds endpoints for the communication.
/// </summary>
public static partial class EndpointRouteBuilderExtensions
{
    /// <summary>
    /// Adds the SignalR communication endpoints.
    /// </summary>
    /// <param name="endpointRouteBuilder">The endpoint route builder.</param>
    /// <param name="pattern">The RouteValues pattern to match against for requests handled by the SignalR hub..</param>
    public static void MapLorronixSessionsHub(this IEndpointRouteBuilder endpointRouteBuilder,
        string pattern)
    {
        // Stateful reconnect lets a client that briefly drops resume its connection and receive
        // buffered messages; the client must enable it too.
        endpointRouteBuilder.MapHub<SignalRHub>(pattern,
            options => { options.AllowStatefulReconnects = true; });
    }
}
