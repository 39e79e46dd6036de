using Microsoft.Extensions.Configuration;
using Lorronix.Applications.Application;
using Lorronix.Monitor.Library.Wpf.Applications;
using Lorronix.Monitor.Library.Wpf.Configuration;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Contains extension methods for <see cref="IServiceCollection"/>.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds the Monitor's application service (its start) and the data of its configuration dialog.
    /// </summary>
    public static void AddMonitorLibraryWpfServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton<IApplicationService, MonitorApplicationService>();
        services.AddConfigurationService<MonitorConfigurationService>(configuration);
    }
}
