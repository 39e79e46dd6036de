namespace Lorronix.Player.Application.Data;

/// <summary>
/// The launch options chosen in the play form, handed back to the session information view.
/// </summary>
public class PlayFormData
{
    public string? AvatarName { get; set; }

    public bool IsVR { get; set; }

    public int? HandTracker { get; set; }

    public string? ExtraParameters { get; set; }
}
