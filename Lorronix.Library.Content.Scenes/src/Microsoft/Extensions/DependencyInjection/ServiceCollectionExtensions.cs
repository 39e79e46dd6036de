/*
 * Registers the ETag-clearing service as a hosted service, so the host calls its start and stop
 * methods with the application.
 */
using Microsoft.Extensions.Hosting;
using Lorronix.Library.Content.Scenes;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static void AddScenesContent(this IServiceCollection services)
    {
        services.AddHostedService<ScenesContentHostService>();
    }
}
