/*
 * Starts three local HTTP servers on loopback ports chosen by the operating system: a sign-in
 * server hosted through WebApplicationFactory, plus the NextcloudServer and ContentApiServer web
 * apps. It records their base addresses and builds service providers whose settings point at those
 * addresses. Every host is added to one list and disposed along with the rest. Tests call Start
 * once, then call Services one or more times with optional setting overrides and extra
 * registrations.
 */
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Lorronix.Library.Identity.Tests;

/// <summary>The sign-in, Nextcloud and Content API stand-ins on 127.0.0.1, and the libraries as a host registers them.</summary>
public sealed class StandIns : IAsyncDisposable
{
    /// <summary>
    /// KeycloakFactory gives this user name the password "content" and the lorronix-content-manager
    /// role.
    /// </summary>
    public const string ContentUser = "content";

    /// <summary>
    /// Every started host, disposed in the order it was started.
    /// </summary>
    private readonly List<IAsyncDisposable> _hosts = [];

    public Uri Keycloak { get; private set; } = null!;
    public Uri Nextcloud { get; private set; } = null!;
    public Uri ContentApi { get; private set; } = null!;
    /// <summary>
    /// A new temporary folder for each instance; the ContentApiServer receives it as its data path,
    /// so tests place files such as applications.json here.
    /// </summary>
    public string ContentData { get; } = Directory.CreateTempSubdirectory("lx-content-").FullName;

    /// <summary>
    /// tokenLifetimeSeconds is passed to the sign-in server's TokenLifetimeSeconds setting and
    /// defaults to 300 seconds.
    /// </summary>
    public static async Task<StandIns> Start(int tokenLifetimeSeconds = 300)
    {
        var standIns = new StandIns();
        var keycloak = new KeycloakFactory(tokenLifetimeSeconds);
        // Port 0 lets the operating system choose a free port, and the real address is read back
        // from the server address feature once the server has started.
        keycloak.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
        keycloak.StartServer();
        standIns._hosts.Add(keycloak);
        // The trailing slash makes relative paths such as realms/lorronix/ resolve under the base
        // address instead of replacing its last segment.
        standIns.Keycloak = new Uri(keycloak.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/");

        // The NextcloudServer gets a user alice with password secret through command-line style
        // arguments.
        standIns.Nextcloud = await standIns.Run(NextcloudStandIn.NextcloudServer.Create(["--urls", "http://127.0.0.1:0", "--Nextcloud:Users:alice=secret"]));
        standIns.ContentApi = await standIns.Run(ContentApiStandIn.ContentApiServer.Create(["--urls", "http://127.0.0.1:0", "--ContentApi:DataPath=" + standIns.ContentData]));
        return standIns;
    }

    /// <summary>
    /// Starts the app, registers it for disposal, and returns its first bound URL with a trailing
    /// slash.
    /// </summary>
    private async Task<Uri> Run(WebApplication app)
    {
        await app.StartAsync();
        _hosts.Add(app);
        return new Uri(app.Urls.First() + "/");
    }

    /// <summary>The identity, cloud content and content applications libraries through their registration methods.</summary>
    public ServiceProvider Services(Dictionary<string, string?>? settings = null, Action<IServiceCollection>? configure = null)
    {
        // The second in-memory source is added later, so any key in settings, such as
        // Identity:Url, overrides the default set here.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Communication:ClientId"] = "Player",
            ["Communication:ValidateCertificate"] = "true",
            ["Identity:Url"] = Keycloak.ToString(),
            ["Identity:RealmEndpoint"] = "realms/lorronix/",
            ["Identity:ClientId"] = "lorronix-player",
            ["Identity:Scope"] = "openid profile email",
            ["Identity:RedirectUrl"] = "http://127.0.0.1/callback",
            ["Identity:LogoutRedirectUrl"] = "http://127.0.0.1/logout",
            ["Identity:RequireHttps"] = "false",
            ["Content:Url"] = ContentApi.ToString(),
            ["Content:Enabled"] = "true",
            ["Content:Folder:0"] = "content",
            ["Content:Nextcloud:Url"] = Nextcloud.ToString(),
        }).AddInMemoryCollection(settings ?? []).Build();

        // configure runs after every library registration, so a singleton it adds, like the fake
        // TimeProvider, is the one GetRequiredService resolves.
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSerialization();
        services.AddEnvironment("test-machine", "/");
        services.AddCultureInfoProvider();
        services.AddVersionProvider();
        services.AddProgressFactory();
        services.AddWebProxyService();
        services.AddSingleton<IEnvironmentProvider, SystemEnvironmentProvider>();
        services.AddCommunicationConfiguration(configuration);
        services.AddIdentity(configuration);
        services.AddNextcloud(configuration);
        services.AddContentApplications();
        services.AddApplicationsProvider(configuration);
        services.AddApplicationsEncryptionKeyProvider();
        configure?.Invoke(services);
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// Disposes the hosts one after another in start order.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        foreach (var host in _hosts)
        {
            await host.DisposeAsync();
        }
    }

    private sealed class KeycloakFactory(int tokenLifetimeSeconds) : WebApplicationFactory<Program>
    {
        /// <summary>
        /// content gets a password and a role, while newcomer gets a password and a required
        /// password update that blocks a completed login.
        /// </summary>
        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("TokenLifetimeSeconds", tokenLifetimeSeconds.ToString());
            builder.UseSetting("Users:content:Password", "content");
            builder.UseSetting("Users:content:Roles:0", "lorronix-content-manager");
            builder.UseSetting("Users:newcomer:Password", "newcomer");
            builder.UseSetting("Users:newcomer:RequiredActions:0", "UPDATE_PASSWORD");
        }
    }
}
