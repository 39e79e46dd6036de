/*
 * Messenger payload carrying the path of a scene file that was deleted or moved to a backup.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.File.Scenes.Messages;

[ExcludeFromCodeCoverage]
public class LocalSceneFileDeletedMessage(string filePath)
{
    public string FilePath { get; } = filePath;
}
