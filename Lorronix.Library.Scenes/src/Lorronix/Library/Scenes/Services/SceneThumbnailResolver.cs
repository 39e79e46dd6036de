/*
 * Finds a scene's thumbnail by reading metadata.yml from the given directory and joining its
 * Thumbnail value onto that directory path.
 */
using System.IO.Abstractions;
using Lorronix.Metadata;
using Lorronix.Metadata.Scenes;

namespace Lorronix.Library.Scenes.Services;

internal interface ISceneThumbnailResolver
{
	Task<string?> Resolve(string directoryPath);
}

internal sealed class SceneThumbnailResolver(
	IFileSystem fileSystem,
	IMetadataSerializer metadataSerializer)
	: ISceneThumbnailResolver
{
	public async Task<string?> Resolve(string directoryPath)
	{
		var metadataFilePath = fileSystem.Path.Combine(directoryPath, "metadata.yml");
		await using var fileStream = fileSystem.File.OpenRead(metadataFilePath);

		var metadata = metadataSerializer.Deserialize<SceneMetadata>(fileStream);
		// A null or empty Thumbnail yields null; otherwise, for example, directory "d" with
		// "thumb.png" gives "d/thumb.png" on a system that uses "/" as its separator.
		return !string.IsNullOrEmpty(metadata.Thumbnail)
			? fileSystem.Path.Combine(directoryPath, metadata.Thumbnail)
			: null;
	}
}
