namespace Lorronix.Communication.Data;

/// <summary>A status change: the group (e.g. a process name) and the status name.</summary>
public class StatusData
{
    public string Group { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;
}
