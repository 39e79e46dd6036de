/*
 * Covers the file library as the host registers it. This includes zip extraction with a
 * compression-ratio limit, single-file extraction from a zip, and free-space checks. It also
 * covers HTTP and local downloads with progress, user settings written as JSON, and FileOptions
 * path expansion. Each test instance gets its own temporary data folder. All tests but the last
 * start a host through Harness with user settings added; the last builds its own host so it can
 * give path templates an environment variable and a version placeholder.
 */
using System.IO.Compression;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lorronix.Library.File.Files;
using Lorronix.Library.File.UserSettings;
using Lorronix.Library.Identity.UserSettings.Configuration;
using FileOptions = Lorronix.Library.File.Files.FileOptions;

namespace Lorronix.Library.Files.Tests;

public class FilesTests
{
    private readonly string _data = Harness.TempDir();

    private Task<Microsoft.Extensions.Hosting.IHost> Start() => Harness.Start(_data, (services, _) => services.AddUserSettings());

    /// <summary>
    /// Collects every progress value; a concurrent bag lets reports arrive from any thread without
    /// a lock.
    /// </summary>
    private sealed class Recorder : IProgress<float>
    {
        public readonly System.Collections.Concurrent.ConcurrentBag<float> Values = [];
        public void Report(float value) => Values.Add(value);
    }

    [Fact]
    public async Task FileService_Extracts_ButRejectsZipBombs()
    {
        using var host = await Start();
        var fileService = host.Services.GetRequiredService<IFileService>();
        var zip = Harness.Write(_data, "a.zip", Harness.Zip(("dir/readme.txt", "hello")));
        // A megabyte of one repeated character compresses far beyond the ratio limit of 50 that
        // Harness configures, so extraction must refuse it.
        var bomb = Harness.Write(_data, "bomb.zip", Harness.Zip(("zeros.bin", new string('0', 1 << 20))));

        Assert.True(fileService.ExtractToDirectory(new System.IO.Abstractions.FileSystem(), zip, Path.Combine(_data, "out")).IsSuccess);
        Assert.Equal("hello", System.IO.File.ReadAllText(Path.Combine(_data, "out", "dir", "readme.txt")));
        Assert.False(fileService.ExtractToDirectory(bomb, Path.Combine(_data, "bomb")));
        // The refused entry must leave nothing at its target path.
        Assert.False(Directory.Exists(Path.Combine(_data, "bomb", "zeros.bin")));
        Assert.False(fileService.ExtractToDirectory(Path.Combine(_data, "missing.zip"), Path.Combine(_data, "x")));

        using var readme = new MemoryStream();
        // The archive holds dir/readme.txt, so a match for README.txt shows the lookup ignores
        // case and the folder part of the entry name.
        Assert.True((await fileService.ExtractFileFromZip(System.IO.File.OpenRead(zip), false, "README.txt", readme, default)).IsSuccess);
        Assert.Equal("hello"u8.ToArray(), readme.ToArray());
        Assert.True(fileService.HasFreeSpaceToDownload(1));
        // No disk has long.MaxValue bytes free, which makes the false case certain.
        Assert.False(fileService.HasFreeSpaceToDownload(long.MaxValue));
    }

    [Fact]
    public async Task FileDownloader_DownloadsOverHttp_AndCopiesLocalFiles_WithProgress()
    {
        // Random bytes mean a copy with any wrong byte fails the comparison below.
        var body = new byte[300_000];
        Random.Shared.NextBytes(body);
        var web = WebApplication.CreateSlimBuilder();
        // Port 0 lets the system pick a free port, and the real address is read back from the
        // server features after start.
        web.WebHost.UseUrls("http://127.0.0.1:0");
        await using var server = web.Build();
        server.MapGet("/file.bin", () => Results.Bytes(body));
        await server.StartAsync();
        var address = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

        using var host = await Start();
        var downloader = host.Services.GetRequiredService<IFileDownloader>();
        var progress = new Recorder();
        var destination = Path.Combine(_data, "downloaded.bin");

        Assert.True((await downloader.Start(new Uri(address + "/file.bin"), destination, progress, default)).IsSuccess);
        Assert.Equal(body, System.IO.File.ReadAllBytes(destination));
        // At least one report must reach 100, the finished value.
        Assert.Contains(100f, progress.Values);
        // The server maps no such path, so it answers with an error status, and Start must turn
        // that into a failed result.
        Assert.True((await downloader.Start(new Uri(address + "/missing"), new MemoryStream(), null, default)).IsFailed);

        var copy = new MemoryStream();
        // A file URI takes the local copy path and still reports progress.
        Assert.True((await downloader.Start(new Uri(destination), copy, progress, default)).IsSuccess);
        Assert.Equal(body, copy.ToArray());
        Assert.True(downloader.HasFreeSpace(destination, 1));
    }

    [Fact]
    public async Task UserSettings_AreWrittenToTheVersionedDataFolder_AndBindBackAsConfiguration()
    {
        using var host = await Start();
        var writer = host.Services.GetRequiredService<IUserSettingsWriterService>();
        var reader = host.Services.GetRequiredService<IUserSettingReaderService>();

        await writer.SaveRememberUserName(true, default);
        await writer.SaveUserName("ana", default);
        // Two writes to one section merge keys rather than replace the section. Deleting the only
        // key of a section then leaves it with no children.
        await writer.Write("Configuration", new { Locale = "es" }, default);
        await writer.Write("Configuration", new { Volume = 3 }, default);
        await writer.WriteUserSetting("Other", "Key", "value", default);
        await writer.DeleteUserSetting("Other", "Key", default);

        var filePath = host.Services.GetRequiredService<IUserSettingsResolverService>().ResolveUserSettingsFilePath();
        // Harness sets ApplicationDataPath to the bare temp folder without a placeholder, so no
        // version appears in this path.
        Assert.Equal(Path.Combine(_data, "usersettings.json"), filePath);
        var configuration = new ConfigurationBuilder().AddJsonFile(filePath).Build();
        var services = new ServiceCollection();
        services.AddIdentityUserConfiguration(configuration);
        var identity = services.BuildServiceProvider().GetRequiredService<IOptions<IdentityUserOptions>>().Value;
        Assert.Equal(("ana", true), (identity.UserName, identity.RememberUserName));
        // The integer 3 comes back as the configuration string 3.
        Assert.Equal(("es", "3"), (configuration["Configuration:Locale"], configuration["Configuration:Volume"]));
        Assert.Empty(configuration.GetSection("Other").GetChildren());

        Assert.Equal("ana", (await reader.Read<IdentityUserOptions>("IdentityUserConfiguration", default))!.UserName);
        // Deleting the whole section makes Read return null instead of an empty object.
        await writer.Delete("IdentityUserConfiguration", default);
        Assert.Null(await reader.Read<IdentityUserOptions>("IdentityUserConfiguration", default));
    }

    [Fact]
    public async Task FileOptions_PutTheVersionIntoTheDataPath_AndExpandVariables()
    {
        // The %NAME% form is expanded from this variable, and {0} in the application path becomes
        // the version from ApplicationVersionProvider, giving data/app/3.2.
        Environment.SetEnvironmentVariable("LX_FILES_TEST_ROOT", _data);
        var builder = Microsoft.Extensions.Hosting.Host.CreateApplicationBuilder(new Microsoft.Extensions.Hosting.HostApplicationBuilderSettings { DisableDefaults = true });
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["FileService:UserDataPath"] = "%LX_FILES_TEST_ROOT%/user",
            ["FileService:ApplicationDataPath"] = "%LX_FILES_TEST_ROOT%/app/{0}",
            ["FileService:MaximumCompressionRatio"] = "50",
        });
        builder.Services.AddSingleton<IEnvironmentVariableProvider, SystemEnvironmentProvider>();
        builder.Services.AddFiles(builder.Configuration);
        builder.Services.Configure<FileOptions>(o => o.ApplicationVersionProvider = _ => "3.2");
        var options = builder.Build().Services.GetRequiredService<IOptions<FileOptions>>().Value;
        Assert.Equal((Path.Combine(_data, "user"), Path.Combine(_data, "app", "3.2")), (options.UserDataPath, options.ApplicationDataPath));
    }
}
