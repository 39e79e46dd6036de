namespace Lorronix.Library.File.Applications.Messages;

/// <summary>
/// Sent after an application file is deleted or backed up; FilePath is the pre-backup path.
/// </summary>
public class LocalApplicationFileDeletedMessage(string filePath)
{
    public string FilePath { get; } = filePath;
}
