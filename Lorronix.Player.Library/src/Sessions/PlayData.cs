namespace Lorronix.Player.Library.Sessions;

/// <summary>
/// Data of a <see cref="IPlayService"/> instance.​
/// </summary>
public class PlayData
{
    /// <summary>
    /// The running status.
    /// </summary>
    public bool IsRunning { get; set; }
    /// <summary>
    /// The VR status.​
    /// </summary>
    public bool IsVR { get; set; }

    /// <summary>
    /// The selected player.​
    /// </summary>
    public string? AvatarName { get; set; }

    /// <summary>
    /// The selected hands tracker.​
    /// </summary>
    public int? HandTracker { get; set; }
        
    /// <summary>
    /// The Unity extra launch parameters.​
    /// </summary>
    public string? ExtraParameters { get; set; }
}
