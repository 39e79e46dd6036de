/*
 * Builds a file-system name of the form Name-Identifier-Major.Minor from a SceneMetadata,
 * returning null when any part is missing or the version is unparseable.
 */
using System;

namespace Lorronix.Metadata.Scenes;

public static class SceneMetadataExtensions
{
    public static string GetFileSystemName(this SceneMetadata sceneMetadata)
    {
        string lorronixVersionString = sceneMetadata.GetLorronixShortVersion();

        if (string.IsNullOrEmpty(sceneMetadata.Name)
            || string.IsNullOrEmpty(sceneMetadata.Identifier)
            || string.IsNullOrEmpty(lorronixVersionString))
        {
            return null;
        }

        // For example, "Lobby", "a1" and "3.4.1" give "Lobby-a1-3.4".
        return $"{sceneMetadata.Name}-{sceneMetadata.Identifier}-{lorronixVersionString}";
    }

    public static string GetLorronixShortVersion(this SceneMetadata sceneMetadata)
    {
        // Null, empty or single-part input such as "3" fails to parse.
        if (!Version.TryParse(sceneMetadata.LorronixVersion, out var version))
        {
            return null;
        }

        return version.ToString(2);
    }
}
