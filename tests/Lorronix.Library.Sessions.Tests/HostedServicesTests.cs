/*
 * Tests the session-content hosted services inside a generic host that has the file, metadata,
 * encryption and validation registrations, plus minimal applications and scenes services. A test
 * writes zipped packages into the content folders, starts the host, and sends
 * SessionContentUpdatedMessage on the shared messenger. The duplicate reports the services send
 * back are collected in _messages. The scenes report handler also backs up the older duplicates.
 * DisposeAsync stops and disposes the host once each test finishes.
 */
using System.IO.Abstractions;
using System.IO.Compression;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.File.Scenes.Files;
using Lorronix.Library.Services.Applications.Communication;
using Lorronix.Library.Services.Applications.Messages;
using Lorronix.Library.Services.Scenes.Communication;
using Lorronix.Library.Services.Scenes.Data;
using Lorronix.Library.Services.Scenes.Messages;
using Lorronix.Library.Services.Scenes.Validation;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Messages;

namespace Lorronix.Library.Sessions.Tests;

/// <summary>The session content hosted services (Lorronix.Library.Sessions.Applications, Lorronix.Library.Sessions.Scenes) in a host composed as the Player composes them.</summary>
public sealed class HostedServicesTests : IAsyncDisposable
{
    /// <summary>
    /// A single temporary folder serves as both the user and the application data path, and the
    /// applications and scenes folders sit inside it.
    /// </summary>
    private readonly string _data = Directory.CreateTempSubdirectory("lx-client-").FullName;
    /// <summary>
    /// Every duplicated-applications and duplicated-scenes message, kept in arrival order.
    /// </summary>
    private readonly List<object> _messages = [];
    private IHost _host = null!;

    /// <summary>
    /// Adds nothing to the base class; it only makes that behaviour available under the
    /// IApplicationsService registration.
    /// </summary>
    private sealed class ApplicationsService(IApplicationsFileService files, IFileSystem fileSystem) : BaseApplicationsService(files, fileSystem);

    /// <summary>
    /// Only the backup helper is used here; the scene lookup members throw NotSupportedException,
    /// so the test fails if the hosted services ever call them.
    /// </summary>
    private sealed class ScenesService(IFileSystem fileSystem, IScenesFileService files) : BaseScenesService(fileSystem, files)
    {
        public override Task<IEnumerable<SceneData>> GetAllScenes(CancellationToken cancellationToken) => throw new NotSupportedException();
        protected override Task<(string identifier, string version)> GetLobbySceneData(CancellationToken cancellationToken) => throw new NotSupportedException();
        public override Task<SceneData> GetScene(string identifier, string version, CancellationToken cancellationToken) => throw new NotSupportedException();
        /// <summary>
        /// Exposes the protected BackupOldDuplicatedScenes method to the message handler.
        /// </summary>
        public void Backup(DuplicatedScenesValidationResult result) => BackupOldDuplicatedScenes(result.Groups);
    }

    private async Task<IMessenger> Start()
    {
        // With DisableDefaults set, configuration comes only from the in-memory settings added
        // below.
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { DisableDefaults = true });
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["FileService:UserDataPath"] = _data,
            ["FileService:ApplicationDataPath"] = _data,
            ["FileService:MaximumCompressionRatio"] = "50",
            ["FileService:ApplicationsPath"] = Path.Combine(_data, "applications"),
            ["FileService:ScenesPath"] = Path.Combine(_data, "scenes"),
        });
        var services = builder.Services;
        services.AddLogging();
        services.AddSingleton<IEnvironmentVariableProvider>(new SystemEnvironmentProvider());
        services.AddSingleton<IMessenger>(new StrongReferenceMessenger());
        services.AddMetadataSerialization();
        services.AddProgressFactory();
        services.AddFiles(builder.Configuration);
        // Every application version request reports 3.2, which matches the version in the session
        // content the tests send.
        services.Configure<Lorronix.Library.File.Files.FileOptions>(o => o.ApplicationVersionProvider = _ => "3.2");
        services.AddApplicationsMetadata();
        services.AddContentEncryption();
        services.AddApplicationsContentEncryption();
        services.AddApplicationsFiles(builder.Configuration);
        services.AddApplicationsValidation();
        services.AddSingleton<IApplicationsService, ApplicationsService>();
        services.AddSessionApplications();
        services.AddScenesMetadata();
        services.AddScenesFiles(builder.Configuration);
        services.AddScenesValidation();
        services.AddSingleton<IScenesService, ScenesService>();
        services.AddSessionScenes();
        _host = builder.Build();
        // The host is started before the handlers are registered, so the hosted services are
        // already running when content is sent.
        await _host.StartAsync();
        var messenger = _host.Services.GetRequiredService<IMessenger>();
        // These handlers share the messenger with the hosted services, so every duplicate report
        // the services send arrives here.
        messenger.Register<DuplicatedApplicationsMessage>(this, (_, m) => _messages.Add(m));
        // As the Player's scenes service does, the older duplicates are backed up before the scenes are synced.
        messenger.Register<DuplicatedScenesMessage>(this, (_, m) =>
        {
            _messages.Add(m);
            ((ScenesService)_host.Services.GetRequiredService<IScenesService>()).Backup(m.ValidationResult);
        });
        return messenger;
    }

    public async ValueTask DisposeAsync()
    {
        await _host.StopAsync();
        _host.Dispose();
    }

    /// <summary>
    /// Writes a zip holding only metadata.yml with identifier, name, lorronixVersion and an entry
    /// point, then waits 20 ms after closing it so that successive packages get distinct write
    /// times.
    /// </summary>
    private static async Task<string> Package(string directory, string fileName, string identifier, string version, string name)
    {
        var path = Path.Combine(directory, fileName);
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        using (var writer = new StreamWriter(zip.CreateEntry("metadata.yml").Open()))
            writer.Write($"identifier: {identifier}\nname: {name}\nlorronixVersion: {version}\nentryPoint: run.exe\n");
        await Task.Delay(20);
        return path;
    }

    /// <summary>
    /// Session content for application alpha at version 3.2, with whatever scenes are given.
    /// </summary>
    private static SessionContentUpdatedMessage Content(params SceneSessionData[] scenes) => new(new ApplicationSessionData("alpha", "Alpha", "3.2"), scenes);

    [Fact]
    public async Task SessionContent_ReportsDuplicatedApplications_AndSyncsTheApplications()
    {
        var messenger = await Start();
        var files = _host.Services.GetRequiredService<IApplicationsFileService>();
        var root = files.GetRootPath(false);
        // The package goes into the applications root folder, where the services look for
        // application files.
        await Package(root, "one.zip", "alpha", "3.2.0", "Alpha");

        messenger.Send(Content());
        // A single alpha package produces no duplicate report; the sync is done once the file
        // service finds alpha 3.2.
        await Wait.Until(() => files.FileExists("alpha", "3.2"));
        Assert.Empty(_messages);

        // A second alpha package whose version also starts with 3.2 is written under a different
        // file name.
        await Package(root, "two.zip", "alpha", "3.2.4", "Alpha");
        messenger.Send(Content());
        // The assertion comes straight after Send with no waiting, so the report is expected to
        // arrive while Send runs, as one group holding both alpha packages.
        var group = Assert.Single(Assert.IsType<DuplicatedApplicationsMessage>(Assert.Single(_messages)).ValidationResult.Groups);
        Assert.Equal(("alpha", 2), (group.Identifier, group.Applications.Count()));
    }

    [Fact]
    public async Task SessionContent_DropsCopiesLeftByTheOldNaming_ReportsOtherDuplicatedScenes_AndSyncsTheScenes()
    {
        // Packages are written before the host starts, so the first content update already sees
        // all of them.
        var root = Directory.CreateDirectory(Path.Combine(_data, "scenes")).FullName;
        var oldNamed = await Package(root, "Lobby.lorronix", "lobby", "2.4.0", "Lobby");
        // Dating the copy one day back makes it the older of the two lobby packages.
        System.IO.File.SetLastWriteTimeUtc(oldNamed, DateTime.UtcNow.AddDays(-1));
        // This lobby package has the file name that the session content refers to.
        await Package(root, "Lobby-lobby-2.4.lorronix", "lobby", "2.4.1", "Lobby");
        await Package(root, "hall-1.lorronix", "hall", "1.0.0", "Hall");
        await Package(root, "hall-2.lorronix", "hall", "1.0.5", "Hall");
        var messenger = await Start();
        var files = _host.Services.GetRequiredService<IScenesFileService>();

        // The content names only the lobby scene, and names it by its file name.
        messenger.Send(Content(new SceneSessionData("lobby", "Lobby-lobby-2.4.lorronix", "Lobby", "2.4")));

        // Only the hall group is reported; the old-named lobby copy is removed without a report.
        var group = Assert.Single(Assert.IsType<DuplicatedScenesMessage>(Assert.Single(_messages)).ValidationResult.Groups);
        Assert.Equal("hall", group.Identifier);
        // The old-named copy is renamed with a .bak suffix rather than deleted.
        Assert.False(System.IO.File.Exists(oldNamed));
        Assert.True(System.IO.File.Exists(oldNamed + ".bak"));
        // hall-1, written first, is the package the handler's backup renames, and hall 1.0 can
        // still be found after the sync.
        Assert.True(System.IO.File.Exists(Path.Combine(root, "hall-1.lorronix.bak")));
        Assert.True(files.FileExists("hall", "1.0"));
    }
}
