namespace Lorronix.Library.File.Applications.Messages;

/// <summary>
/// Sent after an application file is copied in; FilePath is the absolute destination.
/// </summary>
public class LocalApplicationFileCreatedMessage(string filePath)
{
    public string FilePath { get; } = filePath;
}
