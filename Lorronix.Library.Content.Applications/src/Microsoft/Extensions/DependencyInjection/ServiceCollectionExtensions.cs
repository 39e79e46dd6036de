/*
 * Adds the hosted service that removes ETags for application files when local application files
 * are created or deleted.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Lorronix.Library.Content.Applications;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static void AddApplicationsContent(this IServiceCollection services)
    {
        services.AddHostedService<ApplicationsContentHostService>();
    }
}
