/*
 * Tests the scene library against real files in a temp data folder. It covers a stored scene
 * served through ScenesController, native assemblies zipped from scene packages and extracted for
 * use, and duplicate detection with backup of older copies. Two small subclasses fill in the
 * abstract parts of the scene service and the native-assembly resolver from the local scenes file
 * service. Scene builds packages in a separate downloads folder, so only files created through the
 * file service or copied in appear under the data folder.
 */
using System.IO.Abstractions;
using System.IO.Compression;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorronix.Library.File.Files;
using Lorronix.Library.File.Scenes.Files;
using Lorronix.Library.Services.Scenes.Communication;
using Lorronix.Library.Services.Scenes.Data;
using Lorronix.Library.Services.Scenes.NativeAssemblies;
using Lorronix.Library.Services.Scenes.Validation;

namespace Lorronix.Library.Files.Tests;

public class ScenesTests
{
    private readonly string _data = Harness.TempDir();
    private readonly string _downloads = Harness.TempDir();

    /// <summary>
    /// Answers every query from local files. All scenes come from stored metadata and the lobby is
    /// fixed to lobby 2.4.0. GetScene returns null when no file matches, which the controller turns
    /// into NotFound.
    /// </summary>
    private sealed class ScenesService(IFileSystem fileSystem, IScenesFileService scenesFileService)
        : BaseScenesService(fileSystem, scenesFileService)
    {
        public override Task<IEnumerable<SceneData>> GetAllScenes(CancellationToken cancellationToken) =>
            Task.FromResult(_scenesFileService.GetAllMetadata().Select(m => Build(m.Identifier, m.LorronixVersion)));

        protected override Task<(string identifier, string version)> GetLobbySceneData(CancellationToken cancellationToken) =>
            Task.FromResult(("lobby", "2.4.0"));

        public override Task<SceneData> GetScene(string identifier, string version, CancellationToken cancellationToken) =>
            Task.FromResult(_scenesFileService.FileExists(identifier, version) ? Build(identifier, version) : null!);

        public IEnumerable<string> Backup(DuplicatedScenesValidationResult result) => BackupOldDuplicatedScenes(result.Groups);

        private SceneData Build(string identifier, string version) =>
            BuildSceneData(identifier, version, false, (i, v) => _scenesFileService.GetFilePath(i, v, true), null!);
    }

    private sealed class NativeAssembliesResolver(IFileService fileService, IFileSystem fileSystem, ILogger<NativeAssembliesResolver> logger,
        IScenesNativeAssembliesProcessor processor) : BaseScenesNativeAssembliesResolver(fileService, fileSystem, logger)
    {
        /// <summary>
        /// Supplies the zip for the base resolver by asking the processor for the native libraries
        /// of the lobby scene.
        /// </summary>
        protected override async Task<bool> GetFile(Stream destination, CancellationToken cancellationToken)
        {
            await processor.GetZipFile([("lobby", "2.4.0")], destination, cancellationToken);
            return true;
        }
    }

    private Task<Microsoft.Extensions.Hosting.IHost> Start() => Harness.Start(_data, (services, configuration) =>
    {
        services.AddScenesMetadata();
        services.AddScenesFiles(configuration);
        services.AddScenesValidation();
        services.AddScenesNativeAssemblies();
        services.AddSingleton<ScenesService>();
        services.AddSingleton<NativeAssembliesResolver>();
    });

    private string Scene(string fileName, string identifier, string version, string name = "Lobby") =>
        Harness.Write(_downloads, fileName, Harness.Zip(("metadata.yml", Harness.Metadata(identifier, version, name)),
            ("thumb.png", "png"), ("assembliesNative/lib.so", identifier), ("assembliesNative/", "")));

    [Fact]
    public async Task ScenesController_ServesStoredScenes_AndNotFound()
    {
        using var host = await Start();
        var files = host.Services.GetRequiredService<IScenesFileService>();
        await files.CreateFile(Scene("a.lorronix", "lobby", "2.4.0"), default);
        // Extraction creates the Lobby-lobby-2.4 folder that ThumbnailPath points into.
        Assert.True(files.Extract("lobby", "2.4").IsSuccess);
        var controller = new ScenesController(host.Services.GetRequiredService<ScenesService>());

        var lobby = (await controller.GetLobbyScene()).Value!;
        Assert.Equal(Path.Combine("scenes", "Lobby-lobby-2.4.lorronix"), lobby.FilePath);
        Assert.Equal(Path.Combine(_data, "scenes", "Lobby-lobby-2.4", "thumb.png"), lobby.ThumbnailPath);
        Assert.True(System.IO.File.Exists(lobby.ThumbnailPath));
        // Asking for 2.4.7 still finds the scene stored as 2.4.0, because files are named by the
        // major.minor part.
        Assert.Equal("lobby", (await controller.GetScene("lobby", "2.4.7")).Value!.Metadata.Identifier);
        Assert.Single((await controller.GetAllScenes()).Value!);
        Assert.IsType<NotFoundObjectResult>((await controller.GetScene("other", "1.0")).Result);
    }

    [Fact]
    public async Task NativeAssemblies_AreZippedFromScenes_AndResolvedIntoATempFolder()
    {
        using var host = await Start();
        await host.Services.GetRequiredService<IScenesFileService>().CreateFile(Scene("a.lorronix", "lobby", "2.4.0"), default);
        var resolver = host.Services.GetRequiredService<NativeAssembliesResolver>();

        Assert.True(await resolver.Process(default));
        var libraryPath = Path.Combine(resolver.CurrentDirectoryPath, "lib.so");
        Assert.Equal("lobby", System.IO.File.ReadAllText(libraryPath));
        // The package's directory entry adds nothing, so lib.so is the only item extracted.
        Assert.Single(Directory.GetFileSystemEntries(resolver.CurrentDirectoryPath));
        resolver.TryToClearDirectory();
        Assert.False(System.IO.File.Exists(libraryPath));
        // Clearing deletes the folder and resets CurrentDirectoryPath.
        Assert.Null(resolver.CurrentDirectoryPath);
    }

    [Fact]
    public async Task DuplicatedScenes_AreFound_AndTheOlderCopiesBackedUp()
    {
        using var host = await Start();
        var files = host.Services.GetRequiredService<IScenesFileService>();
        var stored = await files.CreateFile(Scene("a.lorronix", "lobby", "2.4.0"), default);
        // Copying straight into the scenes root bypasses CreateFile, so an old lobby 2.4.3 package
        // sits beside the stored 2.4.0 one.
        var copy = Path.Combine(files.GetRootPath(false), "Lobby.lorronix");
        System.IO.File.Copy(Scene("b.lorronix", "lobby", "2.4.3", "Old"), copy);
        // Dating the copy a day back makes it the older of the pair, so it is the one backed up.
        System.IO.File.SetLastWriteTimeUtc(copy, DateTime.UtcNow.AddDays(-1));
        // A scene with another identifier must not join the group.
        await files.CreateFile(Scene("c.lorronix", "hall", "2.4.0", "Hall"), default);
        var validation = host.Services.GetRequiredService<IScenesValidationService>();

        var result = validation.ValidateDuplicatedScenes();

        Assert.False(result.Success);
        var group = Assert.Single(result.Groups);
        Assert.Equal(("lobby", "2.4", 2), (group.Identifier, group.ShortVersion, group.Scenes.Count()));
        Assert.Equal(2, validation.FindDuplicated("lobby").Count());
        // Backup returns the moved paths and renames the copy to .bak, leaving the newer stored
        // file, so a second validation finds no duplicates.
        Assert.Equal([copy], host.Services.GetRequiredService<ScenesService>().Backup(result));
        Assert.True(System.IO.File.Exists(copy + ".bak"));
        Assert.True(System.IO.File.Exists(stored));
        Assert.True(validation.ValidateDuplicatedScenes().Success);
    }
}
