namespace Lorronix.Applications.Sessions.Data;

/// <summary>
/// Provides information about the progress of downloading a remote session file.
/// </summary>
public struct SessionFileProgress
{
    /// <summary>
    /// Gets or sets the name of the file being downloaded.
    /// </summary>
    public string FileName { get; set; }
    
    /// <summary>
    /// Gets or sets the index — one-based — of the current remote file being downloaded.
    /// </summary>
    public int CurrentFile { get; set; }
    
    /// <summary>
    /// Gets or sets the total number of remote files to download.
    /// </summary>
    public int TotalFiles { get; set; }
    
    /// <summary>
    /// Gets or sets the progress of the current remote file being downloaded in a percentage (0-100) form.
    /// </summary>
    public float Progress { get; set; }
}
