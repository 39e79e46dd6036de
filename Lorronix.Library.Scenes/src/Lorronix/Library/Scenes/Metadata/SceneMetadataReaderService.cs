/*
 * Reads scene metadata from scene files, which are zip archives holding a metadata.yml entry.
 * ReadAll lists the scene files in one directory and calls Read(path) on each. Read(path) opens
 * the file and passes the stream to Read(stream) for deserialization.
 */
using System.IO.Abstractions;
using System.IO.Compression;
using Lorronix.Metadata;
using Lorronix.Metadata.Scenes;

namespace Lorronix.Library.Scenes.Metadata;

internal sealed class SceneMetadataReaderService(
	IFileSystem fileSystem,
	IMetadataSerializer metadataSerializer) : ISceneMetadataReaderService
{
	private const string SearchPattern = "*" + Constants.SceneExtension;

	public IEnumerable<(string Path, SceneMetadata Metadata)> ReadAll(string scenesDirectoryPath)
	{
		var results = new List<(string Path, SceneMetadata Metadata)>();
		var sceneFiles = fileSystem.Directory.GetFiles(
			scenesDirectoryPath,
			SearchPattern,
			SearchOption.TopDirectoryOnly);

		foreach (var sceneFile in sceneFiles)
		{
			var metadata = Read(sceneFile);
			results.Add((sceneFile, metadata));
		}

		return results;
	}

	public SceneMetadata Read(string sceneFilePath)
	{
		using var stream = fileSystem.File.OpenRead(sceneFilePath);
		return Read(stream);
	}

	public SceneMetadata Read(Stream stream)
	{
		// leaveOpen is true, so the archive does not close the stream; the caller stays
		// responsible for disposing it.
		using var zipArchive = new ZipArchive(stream, ZipArchiveMode.Read, true);
		using var metadataEntryStream = zipArchive.Entries
			.First(e => e.FullName.Equals(Constants.MetadataFileName, StringComparison.OrdinalIgnoreCase))
			.Open();
		return metadataSerializer.Deserialize<SceneMetadata>(metadataEntryStream);
	}
}
