/*
 * Result of duplicate-scene validation: a success flag plus groups of scene files that share an
 * identifier and short version. Each group lists its files with their metadata and names one of
 * those items as the scene to remove; the validation service picks the one with the earliest
 * creation time.
 */
using Lorronix.Metadata.Scenes;

namespace Lorronix.Library.Services.Scenes.Validation;

public class DuplicatedScenesValidationResult : ScenesValidationResult
{
    public IEnumerable<DuplicatedSceneGroup> Groups { get; set; }

    public DuplicatedScenesValidationResult(bool success, IEnumerable<DuplicatedSceneGroup> groups) : base(success)
    {
        Groups = groups;
    }

    public class DuplicatedSceneItem
    {
        public string FilePath { get; }
        public SceneMetadata SceneMetadata { get; }

        public DuplicatedSceneItem(string filePath, SceneMetadata sceneMetadata)
        {
            FilePath = filePath;
            SceneMetadata = sceneMetadata;
        }
    }

    public class DuplicatedSceneGroup
    {
        public string Identifier { get; set; }
        public string ShortVersion { get; set; }
        public IEnumerable<DuplicatedSceneItem> Scenes { get; set; }
        /// <summary>
        /// ScenesValidationService takes this item from the same list it stores in Scenes.
        /// </summary>
        public DuplicatedSceneItem SceneToRemove { get; set; }

        public DuplicatedSceneGroup(string identifier, string shortVersion, IEnumerable<DuplicatedSceneItem> scenes,
            DuplicatedSceneItem sceneToRemove)
        {
            Identifier = identifier;
            ShortVersion = shortVersion;
            Scenes = scenes;
            SceneToRemove = sceneToRemove;
        }
    }
}
