/*
 * Registers ScenesHostedService as a hosted service, so the host starts it and its message
 * subscription runs alongside the application.
 */
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Library.Sessions.Scenes;

namespace Microsoft.Extensions.DependencyInjection;

public static class ScenesServiceCollectionExtensions
{
    public static void AddSessionScenes(this IServiceCollection services)
    {
        services.AddHostedService<ScenesHostedService>();
    }
}
