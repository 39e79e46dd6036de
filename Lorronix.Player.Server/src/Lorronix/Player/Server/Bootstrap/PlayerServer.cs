/*
 * Builds the local server's own service container on top of the base server setup. The constructor
 * receives services from the player's container, and ConfigureServices registers those same
 * instances as singletons so both containers share them. It then adds authentication, API
 * documents, a SignalR message sender for the hub, a scoped message processor, a content-type
 * provider for scene files and hub keep-alive timing.
 */
using Lorronix.Applications.Server;
using Lorronix.Applications.Server.Communication;
using Lorronix.Applications.Server.Configuration;
using Lorronix.Library.Core.Environments;
using Lorronix.Library.Errors;
using Lorronix.Library.Services.Scenes.Communication;
using Lorronix.Player.Server.Communication;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Lorronix.Player.Server.Bootstrap;

/// <summary>
/// The player's local server for the applications it launches. It shares the player's server status, client
/// connections, scenes and exception handling with them.
/// </summary>
public sealed class PlayerServer(IConfiguration configuration, IEnvironment environment, System.IEnvironmentProvider environmentProvider,
    IHostEnvironment hostEnvironment, IEnumerable<ILoggerProvider> loggerProviders, IServerServiceProviderAccessor serverServiceProviderAccessor,
    IServerStatus serverStatus, IClientConnectionHandler clientConnectionHandler, IScenesService scenesService, IExceptionService exceptionService,
    IOptions<ServerCommunicationOptions> serverCommunicationOptionsAccessor)
    : PlayerServerBase(configuration, environment, environmentProvider, hostEnvironment, loggerProviders, serverServiceProviderAccessor)
{
    protected override void ConfigureServices(IConfiguration configuration, IHostEnvironment hostEnvironment, IServiceCollection services)
    {
        base.ConfigureServices(configuration, hostEnvironment, services);

        // Registering instances rather than types makes the server container hand out the objects
        // the player already holds, not new ones.
        services.AddSingleton(serverStatus);
        services.AddSingleton(clientConnectionHandler);
        services.AddSingleton(scenesService);
        services.AddSingleton(exceptionService);
        services.AddSingleton(serverCommunicationOptionsAccessor);

        services.AddPlayerServerAuthentication();
        services.AddLorronixOpenApiDocuments();
        services.AddSignalRServerMessageSender<LorronixHub>();
        services.AddScoped<IMessageDefinitionProcessor, MessageDefinitionProcessor>();
        // Scene files are served as they are stored.
        services.AddSingleton<IContentTypeProvider>(new FileExtensionContentTypeProvider
        {
            Mappings = { [Lorronix.Library.File.Scenes.Constants.SceneExtension] = "application/octet-stream" }
        });
        // The lambda reads the options when HubOptions is first built, not at registration. Both
        // intervals are in seconds and must be set, because .Value is read on the nullable.
        services.Configure<HubOptions>(options =>
        {
            var serverCommunicationOptions = serverCommunicationOptionsAccessor.Value;
            // For example, a KeepAliveInterval of 15 pings clients every 15 seconds, and an
            // AppTimeoutInterval of 30 drops a client that sends nothing for 30 seconds.
            options.KeepAliveInterval = TimeSpan.FromSeconds(serverCommunicationOptions.KeepAliveInterval!.Value);
            options.ClientTimeoutInterval = TimeSpan.FromSeconds(serverCommunicationOptions.AppTimeoutInterval!.Value);
        });
    }
}
