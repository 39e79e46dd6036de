/*
 * Extension methods that register this library's services on an IServiceCollection: a hub caller
 * context accessor, an exception handler, problem-details customization, a Serilog logger provider
 * and a WebSocket connection service. Each method is independent and can be called separately.
 * Only the Serilog method has an ordering requirement: Log.Logger must already hold a
 * ReloadableLogger before the provider is first resolved.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Configuration;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static void AddHubCallerContextAccessor (this IServiceCollection services)
    {
        // Singleton, so every consumer shares one accessor instance.
        _ = services.AddSingleton<Lorronix.Library.Services.SignalR.IHubCallerContextAccessor, Lorronix.Library.Services.SignalR.HubCallerContextAccessor> ();
    }
    
    public static void AddLorronixExceptionHandler (this IServiceCollection services)
    {
        _ = services.AddExceptionHandler<Lorronix.Library.Services.ExceptionHandlers.LorronixExceptionHandler> ();
    }

    public static void AddLorronixProblemDetails (this IServiceCollection services)
    {
        _ = services.AddProblemDetails (options => 
        {
            options.CustomizeProblemDetails = ctx => 
            {
                // Each problem response gets the request's trace identifier and the method and
                // path, e.g. a POST to /orders yields "POST /orders".
                ctx.ProblemDetails.Extensions.Add ("trace-id", ctx.HttpContext.TraceIdentifier);
                
                ctx.ProblemDetails.Extensions.Add ("instance", $"{ctx.HttpContext.Request.Method} {ctx.HttpContext.Request.Path}");
            };
        });
    }
    
    public static void AddLorronixSerilog (this IServiceCollection services)
    {
        // This factory runs on the first resolution of ILoggerProvider, once the container and
        // IConfiguration are available.
        _ = services.AddSingleton<ILoggerProvider, Serilog.Extensions.Logging.SerilogLoggerProvider> (serviceProvider =>
        {
            // A ReloadableLogger is typically set up earlier as a bootstrap logger; any other
            // logger type stops startup here.
            if (Serilog.Log.Logger is not Serilog.Extensions.Hosting.ReloadableLogger reloadableLogger) 
            {
                throw new System.InvalidOperationException ("The logger must be of type ReloadableLogger.");
            }
            
            reloadableLogger.Reload (loggerConfiguration =>
            {
                var configuration = serviceProvider.GetRequiredService<IConfiguration>();
                // Settings are layered in this order from configuration and from registered
                // services.
                _ = loggerConfiguration
                    .ReadFrom.LoggingConfiguration (configuration)
                    .ReadFrom.Configuration (configuration)
                    .ReadFrom.Services (serviceProvider);
                return loggerConfiguration;
            });
            
            // With dispose: false, the provider leaves disposal of the shared static logger to its
            // owner.
            return new Serilog.Extensions.Logging.SerilogLoggerProvider (reloadableLogger, dispose: false);
        });
    }
    
    public static void AddWebSocketConnection (this IServiceCollection services)
    {
        _ = services.AddSingleton<Lorronix.Library.Services.Communication.WebSockets.IWebSocketsConnectionService, Lorronix.Library.Services.Communication.WebSockets.WebSocketsConnectionService> ();
    }
}
