/*
 * Starts or stops every IHostedService registered in a service provider without a generic host.
 * Services run one at a time in registration order, each awaited before the next. Stopping uses
 * the same order, not the reverse. The first exception ends the loop and leaves the later services
 * untouched.
 */
using System.Threading;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

// ReSharper disable once CheckNamespace
namespace System;

public static class ServiceProviderExtensions
{
    public static async Task StartHostedServices(this IServiceProvider serviceProvider, CancellationToken cancellationToken)
    {
        await HostedServicesCallback(serviceProvider, async (hostedService, ct) => await hostedService.StartAsync(ct), cancellationToken);
    }

    public static async Task StopHostedServices(this IServiceProvider serviceProvider, CancellationToken cancellationToken)
    {
        await HostedServicesCallback(serviceProvider, async (hostedService, ct) => await hostedService.StopAsync(ct), cancellationToken);
    }

    private static async Task HostedServicesCallback(this IServiceProvider serviceProvider, Func<IHostedService, CancellationToken, Task> hostedServiceCallback, CancellationToken cancellationToken)
    {
        foreach (IHostedService hostedService in serviceProvider.GetServices<IHostedService>())
            await hostedServiceCallback(hostedService, cancellationToken);
    }
}
