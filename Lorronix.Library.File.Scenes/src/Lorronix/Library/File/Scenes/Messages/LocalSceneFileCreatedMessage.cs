/*
 * Messenger payload carrying the path of a scene file just copied into the scenes folder.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.File.Scenes.Messages;

[ExcludeFromCodeCoverage]
public class LocalSceneFileCreatedMessage(string filePath)
{
    public string FilePath { get; } = filePath;
}
