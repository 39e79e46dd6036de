/*
 * Plain record of one scene's metadata, default flag, file and thumbnail paths, and last write
 * timestamp in ticks.
 */
using Lorronix.Metadata.Scenes;

namespace Lorronix.Library.Services.Scenes.Data;

public class SceneData
{
    public SceneMetadata Metadata { get; set; }
    public bool IsDefault { get; set; }
    public string FilePath { get; set; }
    public string ThumbnailPath { get; set; }
    public ulong Timestamp { get; set; }
}
