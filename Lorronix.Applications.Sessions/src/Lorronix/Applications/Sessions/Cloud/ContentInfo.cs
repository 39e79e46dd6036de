namespace Lorronix.Applications.Sessions.Cloud;

/// <summary>
/// Provides information about a session file.
/// </summary>
public class ContentInfo
{
    /// <summary>
    /// Gets or sets the name of the session file.
    /// </summary>
    public string Name { get; set; }
    
    /// <summary>
    /// Gets or sets the size of the session file, in bytes.
    /// </summary>
    public long Size { get; set; }
}
