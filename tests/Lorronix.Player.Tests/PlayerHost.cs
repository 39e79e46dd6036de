/*
 * Provides test hosting for the Player. SessionsServer runs the sessions server's Program on
 * Kestrel at a free port, with its own SQLite file. PlayerHost.Start writes an application zip
 * into the data folder, then layers configuration: the copied appsettings file, then folder and
 * session settings, then the caller's settings. It then registers the Player's services, pins the
 * local server to a free port, adds doubles for the desktop-only services and starts the host.
 * SignIn needs a started host. The assembly attribute makes the test classes in this assembly run
 * one after another.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using CommunityToolkit.Mvvm.Messaging;
using Lorronix.Applications.Application;
using Lorronix.Applications.Server.Configuration;
using Lorronix.Library.Errors;
using Lorronix.Library.Identity;
using Lorronix.Library.Services.Applications.Communication;
using Lorronix.Library.Services.Scenes.Communication;
using Lorronix.Library.Services.Scenes.Data;
using Lorronix.Library.Sessions.Clients;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorronix.Player.Tests;

/// <summary>The real sessions server (Lorronix.Sessions.Server's Program) on Kestrel, a free local port and its own SQLite file.</summary>
public sealed class SessionsServer : WebApplicationFactory<Program>
{
    /// <summary>
    /// A GUID-named file in the temp folder, one per instance; Dispose deletes it.
    /// </summary>
    private readonly string _database = Path.Combine(Path.GetTempPath(), $"lx-player-{Guid.NewGuid():N}.db");

    /// <summary>
    /// UseKestrel(0) and StartServer make the factory listen on a real socket at an OS-chosen port,
    /// so the Player's own HTTP clients can reach it, not just the factory's in-memory client.
    /// </summary>
    public SessionsServer()
    {
        UseKestrel(0);
        StartServer();
    }

    /// <summary>
    /// Valid only after StartServer, since the address is read from the running server. The
    /// trailing slash makes relative URIs resolve beneath it.
    /// </summary>
    public Uri Address => new(Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/");

    /// <summary>
    /// Points the connection string at this instance's file, so each factory has its own database.
    /// </summary>
    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSetting("Database:ConnectionString", $"Data Source={_database}");

    protected override void Dispose(bool disposing)
    {
        // Pools are cleared after the base dispose, so no pooled connection still holds the file
        // open when it is deleted.
        base.Dispose(disposing);
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(_database);
    }
}

/// <summary>
/// The Player's non-WPF services, registered through the same chains as its start, with its data under a temp folder,
/// the sessions server above and one downloaded application whose entry point is the Unity stand-in.
/// </summary>
public static class PlayerHost
{
    /// <summary>
    /// This identifier is written into the package metadata, and tests use it when creating
    /// sessions.
    /// </summary>
    public const string ApplicationId = "com.lorronix.demo";

    /// <summary>
    /// engine goes into the package metadata and environment becomes the host's environment name.
    /// settings are added last, so they override any same-named keys.
    /// </summary>
    public static async Task<IHost> Start(SessionsServer server, string data, string environment = "Production", Dictionary<string, string?>? settings = null, string engine = "Unity")
    {
        Package(Path.Combine(data, "applications", "demo.zip"), engine);
        // DisableDefaults skips the default configuration sources and logging, so only the sources
        // added below feed configuration.
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { DisableDefaults = true, EnvironmentName = environment, ContentRootPath = data });
        // The Player's own appsettings.json, its folders, sessions server and Unreal networking host moved to this test.
        builder.Configuration.AddJsonFile(Path.Combine(AppContext.BaseDirectory, "player.appsettings.json")).AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Session:Url"] = server.Address.ToString(),
            ["Configuration:UserDataPath"] = data + "/user", ["Configuration:ApplicationDataPath"] = data + "/{0}", ["Configuration:LogsPath"] = data + "/logs",
            ["FileService:UserDataPath"] = data, ["FileService:ApplicationDataPath"] = data, ["Cache:Path"] = Path.Combine(data, "cache"),
            ["FileService:ApplicationsPath"] = Path.Combine(data, "applications"), ["FileService:ScenesPath"] = Path.Combine(data, "scenes"),
            ["Communication:AutomaticReconnect"] = "false",
        }).AddInMemoryCollection(settings ?? []);
        var configuration = builder.Configuration;
        var services = builder.Services;
        services.AddSingleton<IMessenger>(new StrongReferenceMessenger());
        services.AddSingleton<IEnvironmentProvider, SystemEnvironmentProvider>();
        services.AddSingleton<IEnvironmentVariableProvider, SystemEnvironmentProvider>();
        // The machine name "pc" given here is what the tests later expect in client lookups and
        // launch arguments.
        services.AddEnvironment("pc", data);
        services.AddVersionProvider();
        services.AddCultureInfoProvider();
        services.AddProgressFactory();
        services.AddWebProxyService();
        services.AddSerialization();
        services.AddCommunicationConfiguration(configuration);
        services.AddApplicationLocaleOptions(configuration);
        services.AddProcessIntegration();
        services.AddFiles(configuration);
        services.AddUserSettings();
        services.AddApplicationFilesConfiguration();
        services.AddApplicationsFiles(configuration);
        services.AddScenesFiles(configuration);
        services.AddMetadataSerialization();
        services.AddApplicationsMetadata();
        services.AddApplicationsEntryPointResolver();
        services.AddScenesMetadata();
        services.AddContentEncryption();
        services.AddApplicationsContentEncryption();
        services.AddScenesNativeAssemblies();
        services.AddApplicationsValidation();
        services.AddIdentity(configuration);
        services.AddNextcloud(configuration);
        services.AddContentApplications();
        services.AddApplicationsProvider(configuration);
        services.AddApplicationsEncryptionKeyProvider();
        services.AddApplicationCache();
        services.AddCommonApplicationProviders();
        services.AddNextcloudApplicationsProviderBackend(configuration);
        services.AddApplicationHistory();
        services.AddApplicationUserConfiguration(configuration);
        services.AddApplicationSupportChecker(configuration);
        services.AddApplicationProcessor();
        services.AddApplicationUpdater(configuration);
        services.AddApplicationUpdatesConfiguration(configuration);
        services.AddLoadableImageServices();
        services.AddHealthCheckConfiguration(configuration);
        services.AddNetworkingHealthCheckService(configuration);
        services.AddLocalization(configuration);
        services.AddSessions(configuration);
        services.AddSessionModeService(configuration, "SessionsConfiguration");
        services.AddSessionApplications();
        services.AddPlayerConfiguration(configuration);
        services.AddPlayerCommunicationConfiguration(configuration);
        services.AddUserConfiguration(configuration);
        services.AddPlayerLibraryServices();
        services.AddUnrealSessionIndexDataProcessor();
        services.AddPlayerServer(configuration);
        // PostConfigure runs after all Configure calls, so the local server uses this free port
        // whatever the configuration says.
        var port = FreePort();
        services.PostConfigure<ServerCommunicationOptions>(options => options.Port = port);
        // What the Player's WPF part (Lorronix.Applications.Wpf, Lorronix.Player.Library.Wpf) hands in.
        services.AddSingleton<IExceptionService, Unused>();
        services.AddSingleton<IScenesService, Unused>();
        services.AddSingleton<IApplicationsService, Unused>();
        services.AddSingleton<IApplicationExitService, Unused>();
        var host = builder.Build();
        await host.StartAsync();
        return host;
    }

    /// <summary>
    /// Binds port 0 so the OS picks a free port, then releases it when the listener is disposed.
    /// </summary>
    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>Signs the user in to the sessions server, as the Player's sign-in gives the access token to the identity context.</summary>
    public static async Task SignIn(IHost host, string userId)
    {
        // Gets a token from the sessions server for a fixed organization and session ID, then
        // hands it to the identity context.
        var token = await host.Services.GetRequiredService<ITokenClient>().AuthAsync(new LoginViewModel { OrganizationId = "org-1", UserId = userId, SessionId = "default" });
        await host.Services.GetRequiredService<IOptions<IdentityContext>>().Value.UpdateAccessToken(token);
    }

    /// <summary>An application package (zip with metadata.yml) whose entry point is the Unity stand-in.</summary>
    private static void Package(string path, string engine)
    {
        // Creates the applications folder first, because ZipFile.Open in Create mode throws if the
        // directory is missing.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        using var archive = ZipFile.Open(path, ZipArchiveMode.Create);
        // The .exe suffix is added only on Windows. The name written as the entry point must match
        // the file added below.
        var entryPoint = OperatingSystem.IsWindows() ? "UnityStandIn.exe" : "UnityStandIn";
        using (var writer = new StreamWriter(archive.CreateEntry("metadata.yml").Open()))
        {
            // Writes the YAML by hand, one key per line; e.g. passing engine "Unreal" produces the
            // line engine: Unreal.
            writer.Write($"identifier: {ApplicationId}\nname: Demo\nlorronixVersion: 3.2\nengine: {engine}\nentryPoint: {entryPoint}\n");
        }

        // Copies the executable and its runtime files from the test output folder;
        // CreateEntryFromFile throws if any of them is missing.
        foreach (var file in new[] { entryPoint, "UnityStandIn.dll", "UnityStandIn.runtimeconfig.json", "UnityStandIn.deps.json" })
        {
            archive.CreateEntryFromFile(Path.Combine(AppContext.BaseDirectory, file), file);
        }
    }

    private sealed class Unused : IExceptionService, IScenesService, IApplicationsService, IApplicationExitService
    {
        public void Exit() => throw new InvalidOperationException();
        public void ForceExit() => throw new InvalidOperationException();
        public void HandleException(object obj) => throw new InvalidOperationException(obj.ToString());
        public Task<SceneData?> GetLobbyScene(CancellationToken cancellationToken) => Task.FromResult<SceneData?>(null);
        public Task<SceneData?> GetScene(string identifier, string version, CancellationToken cancellationToken) => Task.FromResult<SceneData?>(null);
        public Task<IEnumerable<SceneData>> GetAllScenes(CancellationToken cancellationToken) => Task.FromResult(Enumerable.Empty<SceneData>());
        public Task Sync(IEnumerable<string> sceneIdentifiers, CancellationToken cancellationToken) => Task.CompletedTask;
        public Task Sync(string applicationIdentifier, CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
