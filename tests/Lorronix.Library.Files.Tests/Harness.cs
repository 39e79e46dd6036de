/*
 * Shared helpers for the file library tests: unique temp folders, in-memory zip packages, metadata
 * YAML text, and a started host composed the way the application does it. Start fixes the data,
 * applications and scenes paths under one folder and pins the application version at 3.2. It then
 * hands the services and configuration to the caller for test-specific registrations before
 * building.
 */
using System.IO.Compression;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using FileOptions = Lorronix.Library.File.Files.FileOptions;

namespace Lorronix.Library.Files.Tests;

internal static class Harness
{
    public static string TempDir()
    {
        // The N format gives 32 hex digits with no dashes, so each call yields a new folder name.
        var path = Path.Combine(Path.GetTempPath(), "lx-files-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    public static byte[] Zip(params (string Name, string Content)[] entries)
    {
        using var stream = new MemoryStream();
        // leaveOpen keeps the MemoryStream usable after the archive is disposed. Disposal writes
        // the central directory, so the bytes are taken only after this block.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (var (name, content) in entries)
            {
                // A name ending in a slash with empty content makes a directory entry.
                using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                writer.Write(content);
            }
        }

        return stream.ToArray();
    }

    /// <summary>
    /// Version 2.4.0 with name Lobby and identifier lobby yields the file system name
    /// Lobby-lobby-2.4 used across the tests.
    /// </summary>
    public static string Metadata(string identifier, string version, string name = "Sample") =>
        $"identifier: {identifier}\nname: {name}\nlorronixVersion: {version}\nentryPoint: run.exe\nthumbnail: thumb.png\n";

    public static string Write(string directory, string fileName, byte[] data)
    {
        var path = Path.Combine(directory, fileName);
        System.IO.File.WriteAllBytes(path, data);
        return path;
    }

    /// <summary>
    /// Starts a host the way the Player composes these libraries, with its data folder under a temp folder.
    /// </summary>
    public static async Task<IHost> Start(string dataDirectory, Action<IServiceCollection, IConfiguration> register)
    {
        // DisableDefaults keeps environment and appsettings sources out, so only the values below
        // configure the file services.
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { DisableDefaults = true });
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["FileService:UserDataPath"] = dataDirectory,
            ["FileService:ApplicationDataPath"] = dataDirectory,
            ["FileService:MaximumCompressionRatio"] = "50",
            ["FileService:ApplicationsPath"] = Path.Combine(dataDirectory, "applications"),
            ["FileService:ScenesPath"] = Path.Combine(dataDirectory, "scenes"),
        });
        var services = builder.Services;
        services.AddLogging();
        services.AddSingleton<IEnvironmentVariableProvider, SystemEnvironmentProvider>();
        services.AddSingleton<IMessenger>(new StrongReferenceMessenger());
        services.AddMetadataSerialization();
        services.AddProgressFactory();
        services.AddFiles(builder.Configuration);
        services.Configure<FileOptions>(o => o.ApplicationVersionProvider = _ => "3.2");
        // Runs after the shared registrations, so tests add to them and their option settings
        // apply later.
        register(services, builder.Configuration);
        var host = builder.Build();
        await host.StartAsync();
        return host;
    }
}
