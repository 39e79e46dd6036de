/*
 * Defines how scene metadata is read from a directory of scenes, from one scene file or from an
 * open stream.
 */
using Lorronix.Metadata.Scenes;

namespace Lorronix.Library.Scenes.Metadata;

public interface ISceneMetadataReaderService
{
	IEnumerable<(string Path, SceneMetadata Metadata)> ReadAll(string scenesDirectoryPath);
	SceneMetadata Read(string sceneFilePath);
	SceneMetadata Read(Stream stream);
}
