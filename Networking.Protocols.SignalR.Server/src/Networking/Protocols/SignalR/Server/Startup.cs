/*
 * Base ASP.NET Core startup for the SignalR transport: it registers Application Insights
 * telemetry, health checks and SignalR, then maps the health endpoint and the networking hub.
 * Subclasses override the virtual methods, and ConfigureAuth is the hook for authentication
 * middleware.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Networking.Protocols.SignalR.Shared;

namespace Networking.Protocols.SignalR.Server;

/// <summary>
/// Base startup of the SignalR transport: the networking hub at "/server" and "/health".
/// </summary>
public class Startup
{
    protected readonly IHostEnvironment _hostEnvironment;

    public Startup(IHostEnvironment hostEnvironment)
    {
        _hostEnvironment = hostEnvironment;
    }

    public virtual void ConfigureServices(IServiceCollection services)
    {
        services.AddApplicationInsightsTelemetry();
        services.AddHealthChecks();
        // Detailed hub errors reach clients only in Development.
        services.AddSignalR(options => options.EnableDetailedErrors = _hostEnvironment.IsDevelopment());
    }

    public virtual void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        if (env.IsDevelopment())
        {
            app.UseDeveloperExceptionPage();
        }

        app.UseRouting();

        // Placed between UseRouting and UseEndpoints, where authentication and authorization
        // middleware has to sit.
        ConfigureAuth(app);

        app.UseEndpoints(endpoints =>
        {
            endpoints.MapHealthChecks("/health");
            endpoints.MapHub<NetworkingHub>("/" + Constants.HubEndpoint);
        });
    }

    protected virtual void ConfigureAuth(IApplicationBuilder app)
    {
    }
}
