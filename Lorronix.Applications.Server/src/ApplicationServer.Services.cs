/*
 * Configures the hosted server's logging and its service collection: MVC, health checks, SignalR,
 * problem details, serialization, tokens, message senders and the WebSocket message pipeline. Both
 * methods are virtual, so a subclass can replace or extend either.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Lorronix.Applications.Server.Communication;
using Lorronix.Applications.Server.Communication.WebSockets;
using Lorronix.Library.Services.Communication.WebSockets;

namespace Lorronix.Applications.Server;

public abstract partial class ApplicationServer
{
    /// <summary>
    /// The server logs through the hosting application's providers.
    /// </summary>
    protected virtual void ConfigureLogging(IConfiguration configuration, IHostEnvironment hostEnvironment, ILoggingBuilder loggingBuilder)
    {
        // Removes every provider the host builder added, so log entries reach only the providers
        // in _loggerProviders.
        loggingBuilder.ClearProviders();
        foreach (var loggerProvider in _loggerProviders)
        {
            loggingBuilder.AddProvider(loggerProvider);
        }
    }

    protected virtual void ConfigureServices(IConfiguration configuration, IHostEnvironment hostEnvironment, IServiceCollection services)
    {
        // Only this assembly's controllers and those the subclasses add: the hosting program's
        // dependencies may hold other servers' controllers on the same routes.
        ConfigureMvc(services.AddControllers(ConfigureMvcOptions)
            .ConfigureApplicationPartManager(manager => manager.ApplicationParts.Clear())
            .AddApplicationPart(typeof(ApplicationServer).Assembly));
        services.AddHealthChecks();
        services.AddSignalR();
        services.AddProblemDetails();
        services.AddHttpContextAccessor();
        services.AddSerialization();

        // Registers the server's own accessor instance, so every resolution returns that one
        // object.
        services.AddSingleton(_serverServiceProviderAccessor);
        services.AddTokenConfiguration(configuration);
        services.AddTokenProvider();
        services.AddServerMessageSenderService();
        services.AddLocalServerMessageSenderService();
        services.AddWebSocketConnection();
        services.AddWebSocketServerMessageSender();
        // Scoped: one WebSocket service, message processor and disconnect handler per scope, such
        // as a request.
        services.AddScoped<IWebSocketsService, ApplicationWebSocketsService>();
        services.AddScoped<IMessageProcessor, MessageProcessor>();
        services.AddScoped<ILocalCommunicationConnectionHandler, LocalCommunicationConnectionHandler>();
    }
}
