using Lorronix.Applications.Server;
using Lorronix.Library.Services.Scenes.Communication;
using Lorronix.Player.Server.Bootstrap;
using Microsoft.Extensions.Configuration;

namespace Microsoft.Extensions.DependencyInjection;

public static class PlayerServerServiceCollectionExtensions
{
    /// <summary>
    /// Registers the player's local server (<see cref="IServer"/>) and <see cref="IServerLauncherService"/>, which builds
    /// it on "Communication:Server" and starts it. The host provides IEnvironment, System.IEnvironmentProvider,
    /// IOptions&lt;FileOptions&gt; (AddFiles), IScenesService and IExceptionService.
    /// </summary>
    public static void AddPlayerServer(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddServer();
        services.AddServerLauncherService();
        services.AddClientConnectionChecker();
        services.AddClientConnectionHandler();
        services.AddPlayerServerCommunicationConfiguration(configuration);
        services.AddHttpContextAccessor();
        services.AddSingleton<IServer, PlayerServer>();
    }

    /// <summary>
    /// Adds the controllers the player's server serves besides the token ones: the session's scenes.
    /// </summary>
    public static IMvcBuilder AddPlayerAdditionalControllers(this IMvcBuilder mvcBuilder)
        => mvcBuilder.AddApplicationPart(typeof(ScenesController).Assembly);
}
