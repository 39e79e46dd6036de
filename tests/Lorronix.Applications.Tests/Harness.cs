using System.IO.Compression;
using System.Net;
using System.Text;
using CommunityToolkit.Mvvm.Messaging;
using Lorronix.Applications.Application;
using Lorronix.Applications.Cache;
using Lorronix.Applications.Content.Provider;
using Lorronix.Applications.Provider;
using Lorronix.Applications.Provider.Modes;
using Lorronix.Content.Encryption.Applications;
using Lorronix.Library.File.UserSettings;
using Lorronix.Library.Identity;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Quartz;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorronix.Applications.Tests;

/// <summary>The stand-in servers on 127.0.0.1, started once for all tests.</summary>
public sealed class StandIns : IAsyncLifetime
{
    /// <summary>
    /// Each started server, kept in start order so DisposeAsync can shut them all down.
    /// </summary>
    private readonly List<IAsyncDisposable> _servers = [];

    public Uri Keycloak { get; private set; } = null!;
    public Uri Nextcloud { get; private set; } = null!;
    public Uri ContentApi { get; private set; } = null!;
    public Uri UpdateFeed { get; private set; } = null!;
    public Uri LicenseServer { get; private set; } = null!;
    public string ContentData { get; } = Directory.CreateTempSubdirectory("lx-apps-content-").FullName;
    public string FeedData { get; } = Directory.CreateTempSubdirectory("lx-apps-feed-").FullName;

    public async Task InitializeAsync()
    {
        var keycloak = new KeycloakFactory();
        keycloak.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
        keycloak.StartServer();
        _servers.Add(keycloak);
        Keycloak = new Uri(keycloak.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/");
        Nextcloud = await Run(NextcloudStandIn.NextcloudServer.Create(["--urls", "http://127.0.0.1:0", "--Nextcloud:Users:alice=secret"]));
        ContentApi = await Run(ContentApiStandIn.ContentApiServer.Create(["--urls", "http://127.0.0.1:0", "--ContentApi:DataPath=" + ContentData]));
        UpdateFeed = await Run(UpdateFeedStandIn.UpdateFeedServer.Create(["--urls", "http://127.0.0.1:0", "--UpdateFeed:Path=" + FeedData]));
        LicenseServer = await Run(LicenseServerStandIn.LicenseServer.Create(["--urls", "http://127.0.0.1:0"]));
    }

    /// <summary>
    /// After StartAsync, app.Urls holds the bound address with the system-chosen port in place of
    /// 0.
    /// </summary>
    private async Task<Uri> Run(WebApplication app)
    {
        await app.StartAsync();
        _servers.Add(app);
        return new Uri(app.Urls.First() + "/");
    }

    public async Task DisposeAsync()
    {
        foreach (var server in _servers)
        {
            await server.DisposeAsync();
        }
    }

    /// <summary>
    /// Starts a host with the libraries registered as the Player registers them, its data under a new temp folder.
    /// </summary>
    public async Task<IHost> Player(Dictionary<string, string?>? settings = null, Action<IServiceCollection, IConfiguration>? configure = null)
    {
        // Each host gets its own temp folder, used as content root and for every FileService path,
        // so hosts never share files.
        var data = Directory.CreateTempSubdirectory("lx-apps-").FullName;
        // DisableDefaults skips appsettings files, environment variables and command-line
        // configuration, so only the in-memory values below apply.
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { DisableDefaults = true, ContentRootPath = data });
        // The caller's settings are added as a later source, so any key they repeat overrides
        // these defaults. The engine window here (3.0, 3.2, 3.4) is what the support tests trace.
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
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
            ["Content:Nextcloud:Enabled"] = "false",
            ["FileService:UserDataPath"] = data,
            ["FileService:ApplicationDataPath"] = data,
            ["FileService:MaximumCompressionRatio"] = "50",
            ["FileService:ApplicationsPath"] = Path.Combine(data, "applications"),
            ["Applications:Engines:0:Engine"] = "Unity",
            ["Applications:Engines:0:ExtendedSupportMinimumApplicationLorronixVersion"] = "3.0",
            ["Applications:Engines:0:SupportedMinimumApplicationLorronixVersion"] = "3.2",
            ["Applications:Engines:0:SupportedMaximumApplicationLorronixVersion"] = "3.4",
            ["Configuration:Locale"] = "es-ES",
            ["Configuration:DefaultLocale"] = "en-US",
            ["Configuration:AvailableLocales:0"] = "en-US",
            ["Configuration:AvailableLocales:1"] = "es-ES",
            ["Configuration:AvailableLocales:2"] = "eu-ES",
        }).AddInMemoryCollection(settings ?? []);
        var configuration = builder.Configuration;
        var services = builder.Services;
        services.AddLogging();
        services.AddSerialization();
        services.AddEnvironment("test-machine", data);
        services.AddCultureInfoProvider();
        services.AddVersionProvider();
        services.AddProgressFactory();
        services.AddWebProxyService();
        services.AddSingleton<SystemEnvironmentProvider>();
        // Both interfaces resolve to the one SystemEnvironmentProvider singleton instead of two
        // separate instances.
        services.AddSingleton<IEnvironmentProvider>(provider => provider.GetRequiredService<SystemEnvironmentProvider>());
        services.AddSingleton<IEnvironmentVariableProvider>(provider => provider.GetRequiredService<SystemEnvironmentProvider>());
        services.AddSingleton<IMessenger>(new StrongReferenceMessenger());
        // Replaces the Player's own settings encryption with the reversible encoding at the end of
        // this file.
        services.AddSingleton<IEncryptedUserSettingsService, ReversibleUserSettingsEncryption>();
        services.AddApplicationLocaleOptions(configuration);
        services.AddCommunicationConfiguration(configuration);
        services.AddIdentity(configuration);
        services.AddNextcloud(configuration);
        services.AddMetadataSerialization();
        services.AddContentEncryption();
        services.AddApplicationsContentEncryption();
        services.AddApplicationsMetadata();
        services.AddContentApplications();
        services.AddApplicationsProvider(configuration);
        services.AddApplicationsEncryptionKeyProvider();
        services.AddFiles(configuration);
        services.AddUserSettings();
        services.AddApplicationsFiles(configuration);
        services.AddQuartz();
        services.AddQuartzHostedService();

        services.AddApplicationFilesConfiguration();
        services.AddApplicationSupportChecker(configuration);
        services.AddApplicationUserConfiguration(configuration);
        services.AddApplicationHistory();
        services.AddApplicationCache();
        services.AddLoadableImageServices();
        services.AddCommonApplicationProviders();
        // The catalogue tests resolve IApplicationProvider, so they get this local-then-cloud
        // Catalogue.
        services.AddSingleton<IApplicationProvider, Catalogue>();
        services.AddNextcloudApplicationsProviderBackend(configuration);
        services.AddApplicationsDownloader();
        services.AddApplicationProcessor();
        services.AddJobs();
        services.AddJobQueueConfiguration(configuration);
        services.AddApplicationsDownloaderJobs();
        services.AddContentAccountValidator();
        services.AddIdentityAccountValidator();
        services.AddIdentityTokenStorage();
        services.AddLocalization(configuration);
        // The callback runs after every default registration, so a service it adds is the one
        // GetRequiredService returns.
        configure?.Invoke(services, configuration);

        var host = builder.Build();
        // Starting the host also starts the Quartz scheduler through its hosted service. The cache
        // is initialized before the host is returned, so callers get a ready host.
        await host.StartAsync();
        await host.Services.GetRequiredService<ICacheService>().Initialize(default);
        return host;
    }

    /// <summary>Signs the content manager in, as the Player does before it reads the catalogue.</summary>
    public static async Task SignIn(IHost host) =>
        Assert.Equal(LoginResultCode.Ok, await host.Services.GetRequiredService<IIdentityService>().Login("content", "content", default));

    /// <summary>An application package (zip with metadata.yml), encrypted with the key when one is given, as the Content API serves it.</summary>
    public static async Task<byte[]> Package(IHost host, string identifier, string version, string? key = null)
    {
        using var zip = new MemoryStream();
        // leaveOpen is true so that disposing the archive, which writes the zip's central
        // directory, leaves the MemoryStream readable.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        {
            // For "com.a" and "3.2" metadata.yml reads "identifier: com.a", "name: com.a",
            // "lorronixVersion: 3.2", "engine: Unity", "entryPoint: run.exe"; run.exe holds just
            // "run".
            foreach (var (name, text) in new[] { ("metadata.yml", $"identifier: {identifier}\nname: {identifier}\nlorronixVersion: {version}\nengine: Unity\nentryPoint: run.exe\n"), ("run.exe", "run") })
            {
                await using var entry = archive.CreateEntry(name).Open();
                await entry.WriteAsync(Encoding.UTF8.GetBytes(text));
            }
        }

        // Rewound so Encrypt reads the zip from its first byte; ToArray does not depend on the
        // position.
        zip.Position = 0;
        if (key is null)
        {
            return zip.ToArray();
        }

        using var encrypted = new MemoryStream();
        Assert.True((await host.Services.GetRequiredService<IApplicationEncryptionService>().Encrypt(zip, key, encrypted, default)).IsSuccess);
        return encrypted.ToArray();
    }

    /// <summary>
    /// Adds user content, password content, with role lorronix-content-manager; SignIn logs in with
    /// exactly these credentials.
    /// </summary>
    private sealed class KeycloakFactory : WebApplicationFactory<Program>
    {
        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("Users:content:Password", "content");
            builder.UseSetting("Users:content:Roles:0", "lorronix-content-manager");
        }
    }
}

/// <summary>
/// Ties every class marked [Collection(nameof(StandIns))] to one shared StandIns instance.
/// </summary>
[CollectionDefinition(nameof(StandIns))]
public sealed class StandInsCollection : ICollectionFixture<StandIns>;

/// <summary>The Player's catalogue (Lorronix.Player.Library PlayerApplicationProvider): the local provider first, then the cloud one.</summary>
internal sealed class Catalogue(ApplicationDataMapper mapper, IApplicationCacheService cache, IApplicationHistoryService history,
    IApplicationThumbnailService thumbnails, LocalApplicationProvider local, CloudApplicationProvider cloud)
    : HybridApplicationProvider(mapper, cache, history, thumbnails, local, cloud);

/// <summary>The host's user-settings encryption (Windows DPAPI in the app) as a reversible encoding.</summary>
internal sealed class ReversibleUserSettingsEncryption : IEncryptedUserSettingsService
{
    /// <summary>
    /// Base64 of the UTF-8 bytes, so "ab" gives "YWI="; Decrypt reverses it and throws
    /// FormatException on text that is not Base64.
    /// </summary>
    public string Encrypt(string value) => Convert.ToBase64String(Encoding.UTF8.GetBytes(value));

    public string Decrypt(string value) => Encoding.UTF8.GetString(Convert.FromBase64String(value));
}
