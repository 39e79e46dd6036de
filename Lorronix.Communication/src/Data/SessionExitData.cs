namespace Lorronix.Communication.Data;

/// <summary>Tells the applications on the target machines to leave the session, and why.</summary>
public class SessionExitData
{
    public enum SessionExitReason
    {
        SessionStopped,
        FinishedInOtherDevice
    }

    public SessionExitReason Reason { get; set; }

    public bool ShowFeedback { get; set; }

    public IEnumerable<string> Targets { get; set; } = [];
}
