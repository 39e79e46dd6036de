namespace Lorronix.Library.Processes;

/// <summary>
/// Defines a process service.
/// </summary>
public interface IProcess : IDisposable
{
	/// <summary>
	/// Occurs when process has exited.
	/// </summary>
	event EventHandler OnExited;

	/// <summary>
	/// Gets the value that the associated process specified when it terminated.
	/// </summary>
	int ExitCode { get; }

	/// <summary>
	/// Gets a value indicating whether the associated process has been terminated.
	/// </summary>
	bool HasExited { get; }

	/// <summary>
	/// Starts a process that was specified on factory.
	/// </summary>
	void Start();

	/// <summary>
	/// Closes a graphical process. It shows a message to save the file.
	/// </summary>
	/// <param name="waitMilliseconds">Maximum wait time.</param>
	/// <returns>Whether the process was closed or not.</returns>
	bool Close(int waitMilliseconds);

	/// <summary>
	/// Kills the current process without waiting.
	/// </summary>
	void Kill();
}
