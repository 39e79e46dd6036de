/*
 * Holds descriptive data about a scene build, such as identity, names, engine, platform, versions
 * and locales, in a shape SharpYaml can read and write. An extra UnityVersion key is accepted on
 * read and folded into EngineVersion. A copy constructor duplicates an instance.
 */
using System.Collections.Generic;
using SharpYaml;
using SharpYaml.Serialization;

namespace Lorronix.Metadata.Scenes;

public class SceneMetadata
{
    public enum EngineType
    {
        Unity,
        Unreal
    }

    public enum PlatformType
    {
        Android = 0,
        Windows = 1,
    }

    public string Identifier { get; set; }

    public string Name { get; set; }

    public string SceneName { get; set; }

    public string Thumbnail { get; set; }

    /// <summary>
    /// Defaults to Unity, the enum's zero member, when never set.
    /// </summary>
    public EngineType Engine { get; set; }

    /// <summary>
    /// Defaults to Windows, not the zero member Android.
    /// </summary>
    public PlatformType Platform { get; set; } = PlatformType.Windows;

    public string SubPlatform { get; set; }

    public string ApplicationVersion { get; set; }

    public string EngineVersion { get; set; }

    /// <summary>
    /// Read from YAML but skipped when writing; the getter always returns null.
    /// </summary>
    [YamlIncludeAttribute]
    [YamlIgnoreAttribute(Condition = SharpYaml.YamlIgnoreCondition.WhenWriting)]
    private string UnityVersion
    {
        get => null;
        set
        {
            // Order matters: a value here is dropped if EngineVersion is already filled, and a
            // later EngineVersion overwrites it.
            if (string.IsNullOrEmpty(EngineVersion))
            {
                EngineVersion = value;
            }
        }
    }

    public string LorronixVersion { get; set; }

    public IEnumerable<string> Locales { get; set; }

    public SceneMetadata() { }

    public SceneMetadata(SceneMetadata sceneMetadata)
    {
        Identifier = sceneMetadata.Identifier;
        Name = sceneMetadata.Name;
        SceneName = sceneMetadata.SceneName;
        Thumbnail = sceneMetadata.Thumbnail;
        Engine = sceneMetadata.Engine;
        Platform = sceneMetadata.Platform;
        SubPlatform = sceneMetadata.SubPlatform;
        ApplicationVersion = sceneMetadata.ApplicationVersion;
        EngineVersion = sceneMetadata.EngineVersion;
        LorronixVersion = sceneMetadata.LorronixVersion;
        // Copies the reference, so both instances share one Locales sequence.
        Locales = sceneMetadata.Locales;
    }
}
