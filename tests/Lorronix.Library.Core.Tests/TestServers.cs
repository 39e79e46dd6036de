/*
 * Helpers shared by the core tests. Start hosts minimal-API or SignalR apps, Address reads back
 * the URL that was actually bound, and Configuration turns key/value pairs into an in-memory
 * IConfiguration, with ':' in keys forming sections.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Lorronix.Library.Core.Tests;

/// <summary>Small Kestrel apps on a free local port, and the services a desktop part registers.</summary>
internal static class TestServers
{
    public static async Task<WebApplication> Start(Action<WebApplication> map, Action<IServiceCollection>? configureServices = null)
    {
        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 lets the operating system pick a free port.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        // Services must be added before Build, because the container is fixed afterwards.
        configureServices?.Invoke(builder.Services);
        var app = builder.Build();
        // Endpoints are mapped before StartAsync so that they exist once the server accepts
        // requests.
        map(app);
        await app.StartAsync();
        return app;
    }

    /// <summary>
    /// Urls holds the real port only after the app has started.
    /// </summary>
    public static Uri Address(WebApplication app) => new(app.Urls.First());

    public static IConfiguration Configuration(params (string Key, string Value)[] values)
        => new ConfigurationBuilder().AddInMemoryCollection(values.Select(v => new KeyValuePair<string, string?>(v.Key, v.Value))).Build();

    /// <summary>The Lorronix.Library.Core core services, as the apps register them.</summary>
    public static IServiceCollection CoreServices(IConfiguration configuration)
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddCommunicationConfiguration(configuration);
        services.AddCultureInfoProvider();
        services.AddVersionProvider();
        services.AddWebProxyService();
        services.AddProgressFactory();
        // lorronix-machine is the machine name that CoreServicesTests checks.
        services.AddEnvironment("lorronix-machine", "/");
        return services;
    }
}
