namespace Lorronix.Library.Processes.Events;

public class ProcessExitedEventArgs(string name, int exitCode) : EventArgs
{
    /// <summary>The name the process was launched under.</summary>
    public string Name { get; } = name;

    public int ExitCode { get; } = exitCode;
}
