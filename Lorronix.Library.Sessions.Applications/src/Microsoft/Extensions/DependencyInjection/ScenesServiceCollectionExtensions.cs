using Microsoft.Extensions.DependencyInjection;
using Lorronix.Library.Sessions.Applications;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
///     Extensions for <see cref="IServiceCollection"/> with <b>Lorronix.Library.Sessions.Applications</b>
/// </summary>
public static class ScenesServiceCollectionExtensions
{
    /// <summary>
    ///     Adds domain services from <b>Lorronix.Library.Sessions.Applications</b>
    /// </summary>
    /// <param name="services">The services.</param>
    public static void AddSessionApplications(this IServiceCollection services)
    {
        // Registers the service as a hosted service, so the host calls StartAsync and StopAsync
        // and message handling only begins once the host starts.
        services.AddHostedService<ApplicationsHostedService>();
    }
}
