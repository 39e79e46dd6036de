/*
 * Checks four core pieces: grading of latency and packet loss by the default health evaluator, the
 * file cache's paths and timestamp-based freshness, validation of the cache options, and the
 * layering of configuration files. The cache and configuration tests write into fresh temp
 * directories and set process environment variables with an LXCORETEST_ prefix, which feed %NAME%
 * placeholders in paths. The configuration tests check values read back and also files the
 * builders create on disk.
 */
using System.IO.Abstractions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;
using Lorronix.Library.Cache;
using Lorronix.Library.Configuration;
using Lorronix.Library.Serialization.Json;
using Lorronix.Library.HealthCheck;
using Xunit;

namespace Lorronix.Library.Core.Tests;

public class HealthCacheConfigurationTests
{
    /// <summary>
    /// With PingTimeout 300 the rows mark the grade bands: 50 ms lossless is Excellent, 150 ms with
    /// 0.009 loss is Good, 250 ms or 0.02 loss is Regular, and 300 ms or 0.04 loss is Bad. The 50
    /// ms rows show that a low latency doesn't raise the grade when loss is high.
    /// </summary>
    [Theory]
    [InlineData(50f, 0f, ServiceHealth.Excellent)]
    [InlineData(150f, 0.009f, ServiceHealth.Good)]
    [InlineData(250f, 0f, ServiceHealth.Regular)]
    [InlineData(50f, 0.02f, ServiceHealth.Regular)]
    [InlineData(300f, 0f, ServiceHealth.Bad)]
    [InlineData(50f, 0.04f, ServiceHealth.Bad)]
    public void DefaultEvaluator_GradesLatencyAgainstThePingTimeout_AndLoss(float latency, float loss, ServiceHealth expected)
    {
        var evaluator = new DefaultServiceHealthEvaluator(Options.Create(new HealthCheckOptions { PingTimeout = 300 }));
        Assert.Equal(expected, evaluator.GetServiceHealth(latency, loss));
    }

    [Fact]
    public async Task Cache_StoresItemsAndTheirTimestamps_UnderTheConfiguredPath()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        var services = new ServiceCollection();
        services.AddSingleton<IFileSystem, FileSystem>();
        services.AddSingleton<IEnvironmentVariableProvider, SystemEnvironmentProvider>();
        // The variable is set before the cache service is resolved so that %LXCORETEST_Data% in
        // Cache:Path can be expanded through SystemEnvironmentProvider.
        System.Environment.SetEnvironmentVariable("LXCORETEST_Data", directory);
        services.AddCache(TestServers.Configuration(("Cache:Path", "%LXCORETEST_Data%/cache")));
        var cacheService = services.BuildServiceProvider().GetRequiredService<ICacheService>();
        // The item's path is relative to the cache root, and its timestamp is compared with the
        // stored one.
        var item = new CacheItem("applications/app.zip", 1700000000);

        // An item that was never written needs updating.
        Assert.True(await cacheService.HasToUpdate(item, CancellationToken.None));
        await cacheService.WriteText(item, "content", CancellationToken.None);
        await cacheService.WriteTimestamp(item, CancellationToken.None);

        // The '/' in the relative path ends up as the platform separator under directory/cache.
        Assert.Equal(Path.Combine(directory, "cache", "applications", "app.zip"), cacheService.GetAbsolutePath(item));
        // ReadText takes a file system argument, so a new FileSystem is passed here.
        Assert.Equal("content", await cacheService.ReadText(new FileSystem(), item, CancellationToken.None));
        // After the text and the timestamp are both written, the same timestamp no longer needs
        // updating.
        Assert.False(await cacheService.HasToUpdate(item, CancellationToken.None));
        // A newer timestamp on the same path makes the stored copy stale again.
        Assert.True(await cacheService.HasToUpdate(item with { Timestamp = 1700000100 }, CancellationToken.None));
    }

    [Fact]
    public void Cache_WithoutPath_FailsValidation()
    {
        var services = new ServiceCollection();
        services.AddSingleton<IFileSystem, FileSystem>();
        services.AddSingleton<IEnvironmentVariableProvider, SystemEnvironmentProvider>();
        services.AddCache(TestServers.Configuration());
        // AddCache itself doesn't throw, because it sits outside Assert.Throws. The missing
        // Cache:Path is rejected when the service is resolved.
        Assert.Throws<OptionsValidationException>(() => services.BuildServiceProvider().GetRequiredService<ICacheService>());
    }

    [Fact]
    public void SetupLorronixFiles_LayersVersionedAndUserFiles_BeneathEnvironmentVariables()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(directory, "appsettings.json"),
            $$"""{ "UserDataPath": "{{directory}}/user", "ApplicationDataPath": "{{directory}}/app/{0}", "Value": "base", "Other": "base" }""");
        Directory.CreateDirectory(Path.Combine(directory, "user"));
        File.WriteAllText(Path.Combine(directory, "user", "usersettings.json"), """{ "Value": "user" }""");
        System.Environment.SetEnvironmentVariable("LXCORETEST_Other", "environment");
        // Environment variables with the LXCORETEST_ prefix are added after the base file, so
        // LXCORETEST_Other maps onto the Other key.
        var builder = new ConfigurationBuilder().AddJsonFile(Path.Combine(directory, "appsettings.json")).AddEnvironmentVariables("LXCORETEST_");

        // The two delegates name the configuration keys that hold the user and application data
        // paths. The version 8.2.5 fills the {0} slot as 8.2.
        builder.SetupLorronixFiles(null, "%UserDataPath%/usersettings.json", new SystemEnvironmentProvider(), path => new PhysicalFileProvider(path),
            new FileSystem(), new Version(8, 2, 5), configuration => configuration["UserDataPath"]!, configuration => configuration["ApplicationDataPath"]!);
        var configuration = builder.Build();

        // An empty JSON object file is created in the versioned application folder.
        Assert.Equal("{}", File.ReadAllText(Path.Combine(directory, "app", "8.2", "appsettings.json")));
        // The resolved path is published as an environment variable. Replace normalises the '/' in
        // the template to the platform separator.
        Assert.Equal(Path.Combine(directory, "app", "8.2"), System.Environment.GetEnvironmentVariable("ApplicationDataPath")?.Replace('/', Path.DirectorySeparatorChar));
        // The user file overrides the base Value, while the environment variable still wins for
        // Other.
        Assert.Equal("user", configuration["Value"]);
        Assert.Equal("environment", configuration["Other"]);
    }

    [Fact]
    public void LorronixConfigurationBuilder_PutsTheUserFilesAboveTheCommandLine()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(directory, "appsettings.json"), $$"""{ "Data": "{{directory}}/data", "Value": "base", "Other": "base" }""");
        File.WriteAllText(Path.Combine(directory, "appsettings.Test.json"), """{ "Other": "test" }""");
        File.WriteAllText(Path.Combine(directory, "user.json"), """{ "Value": "user" }""");

        // The environment name Test brings in appsettings.Test.json. user.json is layered above
        // the command-line arguments, and both delegates read the data path from Data.
        var configuration = LorronixConfigurationBuilder.Build(["--Value=cli", "--Other=cli"], "Test", directory, null, Path.Combine(directory, "user.json"),
            new SystemTextJsonSerializer(new()), c => c["Data"], c => c["Data"]).Build();

        // Value comes from user.json over --Value=cli, and Other comes from the command line over
        // the Test file.
        Assert.Equal(("user", "cli"), (configuration["Value"], configuration["Other"]));
        // An empty appsettings.json is created in the data directory.
        Assert.Equal("{}", File.ReadAllText(Path.Combine(directory, "data", "appsettings.json")));
    }

    private sealed record CacheItem(string RelativePath, ulong Timestamp) : ICacheable
    {
        /// <summary>
        /// The positional Timestamp is redeclared as a get/set property initialised from the
        /// constructor argument, so it can be assigned after construction.
        /// </summary>
        public ulong Timestamp { get; set; } = Timestamp;
    }
}
