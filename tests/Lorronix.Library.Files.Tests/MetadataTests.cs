/*
 * Checks YAML metadata serialization for applications and scenes. It covers round trips with
 * camelCase keys and the legacy unityVersion key, which is read into EngineVersion but never
 * written. It also covers GetFileSystemName, built from name, identifier and the major.minor of
 * LorronixVersion. Read wraps a YAML string in a UTF-8 stream so tests can feed literal text.
 */
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Metadata;
using Lorronix.Metadata.Applications;
using Lorronix.Metadata.Scenes;

namespace Lorronix.Library.Files.Tests;

public class MetadataTests
{
    private readonly IMetadataSerializer _serializer;

    public MetadataTests()
    {
        var services = new ServiceCollection();
        services.AddMetadataSerialization();
        _serializer = services.BuildServiceProvider().GetRequiredService<IMetadataSerializer>();
    }

    private T Read<T>(string yaml) => _serializer.Deserialize<T>(new MemoryStream(Encoding.UTF8.GetBytes(yaml)));

    [Fact]
    public void ApplicationMetadata_RoundTrips_InCamelCase()
    {
        var metadata = new ApplicationMetadata
        {
            Identifier = "ChEmu", Name = "Sample", EntryPoint = "Sample.exe", Engine = ApplicationMetadata.EngineType.Unreal,
            Platform = ApplicationMetadata.PlatformType.Android, EngineVersion = "5.3", LorronixVersion = "2.3.1",
            Locales = ["en", "es"],
            RunModes = [new ApplicationRunMode { TargetApplication = "x.exe", Arguments = "-vr", DisplayName = new Dictionary<string, string> { ["en"] = "VR" } }],
        };

        var yaml = _serializer.Serialize(metadata);
        var read = Read<ApplicationMetadata>(yaml);

        Assert.Contains("entryPoint: Sample.exe", yaml);
        Assert.DoesNotContain("unityVersion", yaml, StringComparison.OrdinalIgnoreCase);
        Assert.Equal(("ChEmu", "Sample.exe", ApplicationMetadata.EngineType.Unreal, ApplicationMetadata.PlatformType.Android, "5.3"),
            (read.Identifier, read.EntryPoint, read.Engine, read.Platform, read.EngineVersion));
        Assert.Equal(["en", "es"], read.Locales);
        Assert.Equal("VR", read.RunModes.Single().DisplayName["en"]);
        // Name Sample, identifier ChEmu and version 2.3.1 cut to 2.3 give Sample-ChEmu-2.3.
        Assert.Equal("Sample-ChEmu-2.3", read.GetFileSystemName());
    }

    [Fact]
    public void SceneMetadata_RoundTrips_AndIgnoresLegacyKeyOnWrite()
    {
        var read = Read<SceneMetadata>("identifier: lobby\nname: Lobby\nsceneName: Main\nunityVersion: 2022.3\nlorronixVersion: 2.4.0\n");

        // The text has no platform key, so scenes default to Windows, and unityVersion 2022.3
        // fills EngineVersion.
        Assert.Equal(("2022.3", SceneMetadata.PlatformType.Windows, "Lobby-lobby-2.4"), (read.EngineVersion, read.Platform, read.GetFileSystemName()));
        // Serializing what was read writes the value under the new key only, and the second read
        // confirms the other fields survive.
        var yaml = _serializer.Serialize(read);
        Assert.DoesNotContain("unityVersion", yaml, StringComparison.OrdinalIgnoreCase);
        Assert.Equal("Main", Read<SceneMetadata>(yaml).SceneName);
    }

    /// <summary>
    /// The three cases show the legacy key is used alone but loses to engineVersion whichever comes
    /// first.
    /// </summary>
    [Theory]
    [InlineData("unityVersion: 2021.1\n", "2021.1")]
    [InlineData("engineVersion: 6.0\nunityVersion: 2021.1\n", "6.0")]
    [InlineData("unityVersion: 2021.1\nengineVersion: 6.0\n", "6.0")]
    public void LegacyUnityVersion_FillsEngineVersion_OnlyWhenItIsMissing(string yaml, string expected)
    {
        Assert.Equal(expected, Read<ApplicationMetadata>("identifier: a\n" + yaml).EngineVersion);
    }

    [Fact]
    public void FileSystemName_IsNull_WithoutAParsableVersion()
    {
        // A prerelease suffix makes the version unparsable, leaving no major.minor to build a name
        // from, so the result is null.
        Assert.Null(new ApplicationMetadata { Identifier = "a", Name = "b", LorronixVersion = "1.0.0-beta" }.GetFileSystemName());
        Assert.Null(new SceneMetadata { Identifier = "a", Name = "b", LorronixVersion = "1.0.0-beta" }.GetFileSystemName());
    }
}
