/*
 * Holds the file extension that marks scene archives and the name of the metadata entry inside
 * them.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Scenes;

[ExcludeFromCodeCoverage]
public static class Constants
{
	public const string SceneExtension = ".lorronix";
	public const string MetadataFileName = "metadata.yml";
}
