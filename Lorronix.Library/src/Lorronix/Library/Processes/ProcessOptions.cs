namespace Lorronix.Library.Processes;

/// <summary>
/// Settings for closing launched programs.
/// </summary>
public class ProcessOptions
{
	/// <summary>
	/// Defines how long the application should wait for a process to close (in seconds).
	/// </summary>
	public int CloseWait { get; set; } = 5;
}
