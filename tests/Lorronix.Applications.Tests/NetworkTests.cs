/*
 * Checks SSDP device discovery and the networking health check against real HTTP endpoints on the
 * loopback address. Serve starts a minimal web app that answers every request with the given
 * handler. The tests use it both to serve a device description and as a health endpoint whose
 * status code they can switch during the test. Hosts come from StandIns with the discovery or
 * health-check services registered.
 */
using CommunityToolkit.Mvvm.Messaging;
using Lorronix.Applications.Discovery;
using Lorronix.Applications.HealthCheck;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.HealthCheck;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Lorronix.Applications.Tests;

[Collection(nameof(StandIns))]
public class NetworkTests(StandIns standIns)
{
    private static async Task<WebApplication> Serve(Func<HttpContext, Task> handler)
    {
        // Port 0 lets the operating system pick a free port; callers read the real address from
        // Urls after start.
        var app = WebApplication.CreateBuilder(["--urls", "http://127.0.0.1:0"]).Build();
        app.Run(context => handler(context));
        await app.StartAsync();
        return app;
    }

    [Fact]
    public async Task Published_device_is_found_by_an_ssdp_search_for_its_type_only()
    {
        using var host = await standIns.Player(configure: (services, _) =>
        {
            services.AddDevicePublisher();
            services.AddDeviceLocator();
            services.AddDeviceServices();
        });
        using var publisher = host.Services.GetRequiredService<IDevicePublisher>();
        // The server answers every path with the publisher's document, so the description.xml
        // location below resolves whatever path it names.
        await using var description = await Serve(context => context.Response.WriteAsync(publisher.ToDescriptionDocument()));
        var deviceTypeNamespace = host.Services.GetRequiredService<IDeviceTypeNamespaceProvider>()
            .GetDeviceTypeNamespaceWithShortVersion("lorronix", host.Services.GetRequiredService<IVersionProvider>());
        publisher.Initialize("127.0.0.1");
        // The location points at the description server, while the second URI's host and port,
        // 5010, are what the found device reports.
        publisher.Publish(deviceTypeNamespace, "Player", "machine-1", new Uri(description.Urls.First() + "/description.xml"), new Uri("http://127.0.0.1:5010/"));
        var locator = host.Services.GetRequiredService<IDeviceLocator>();

        var device = Assert.Single(await locator.Search(deviceTypeNamespace, "Player", "127.0.0.1", default));

        Assert.Equal(("127.0.0.1", 5010, "machine-1"), (device.Host, device.Port, device.MachineName));
        // The same namespace with a different device type finds nothing, so the search matches on
        // type.
        Assert.Empty(await locator.Search(deviceTypeNamespace, "Monitor", "127.0.0.1", default));
    }

    [Fact]
    public async Task Health_check_reports_the_networking_server_good_while_it_answers_and_bad_once_it_fails()
    {
        var failing = false;
        await using var server = await Serve(context =>
        {
            // The closure reads failing on every request, so setting it later switches the answers
            // to 503 without restarting the server.
            context.Response.StatusCode = failing ? 503 : 200;
            return Task.CompletedTask;
        });
        using var host = await standIns.Player(new()
        {
            ["HealthCheck:NetworkingHealthUri"] = server.Urls.First() + "/health",
            ["HealthCheck:DelayBetweenPings"] = "20",
            ["HealthCheck:PingTimeout"] = "2000",
            ["HealthCheck:PackageLossWindow"] = "3",
        }, (services, configuration) =>
        {
            services.AddHealthCheckConfiguration(configuration);
            services.AddNetworkingHealthCheckService(configuration);
        });
        var healthStates = new List<ServiceHealth>();
        host.Services.GetRequiredService<IMessenger>().Register<NetworkingHealthCheckDataMessage>(this, (_, m) => { lock (healthStates) healthStates.Add(m.ServiceHealth); });

        await host.Services.GetRequiredService<NetworkingHealthCheckInitializer>().Initialize(default);

        // Waits at most 500 × 20 ms = 10 s for three health messages before checking the state.
        for (var i = 0; i < 500 && healthStates.Count < 3; i++) await Task.Delay(20);
        Assert.True(host.Services.GetRequiredService<INetworkingServiceHealthProvider>().ServiceHealth >= ServiceHealth.Good);
        failing = true;
        // Polls for up to another 10 s until the most recently reported state is Bad.
        for (var i = 0; i < 500 && healthStates[^1] != ServiceHealth.Bad; i++) await Task.Delay(20);
        Assert.Equal(ServiceHealth.Bad, host.Services.GetRequiredService<INetworkingServiceHealthProvider>().ServiceHealth);
    }
}
