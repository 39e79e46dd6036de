using Lorronix.Library.Processes.Events;

namespace Lorronix.Library.Processes;

/// <summary>
/// Defines a process service.
/// </summary>
public interface IProcessService
{
	/// <summary>
	/// Occurs when process has exited.
	/// </summary>
	event EventHandler<ProcessExitedEventArgs> OnProcessExited;

	/// <summary>
	/// Checks if a process already exists on the operating system with a given path.
	/// </summary>
	/// <param name="path">Path (.exe) to check.</param>
	/// <returns>Returns <see langword="true"/> if process exists; otherwise, <see langword="false"/>.</returns>
	bool ProcessExists(string path);

	/// <summary>
	/// Checks if a process already exists on the operating system with a given name.
	/// </summary>
	/// <param name="name">Name to check.</param>
	/// <returns>Returns <see langword="true"/> if process exists; otherwise, <see langword="false"/>.</returns>
	bool ProcessExistsByName(string name);

	/// <summary>
	/// Launches a given process if the process can be created.
	/// </summary>
	/// <param name="name">Process name.</param>
	/// <param name="path">Path (.exe) to launch.</param>
	/// <param name="arguments">Arguments to launch the program.</param>
	/// <param name="environmentVariables">List of environment variables.</param>
	/// <param name="hidden">If set to <see langword="true"/>, displays only service in task manager.</param>
	/// <returns>Returns <see langword="true"/> if process has been launched; otherwise, <see langword="false"/>.</returns>
	bool LaunchProcess(string name, string path, string arguments, IDictionary<string, string> environmentVariables, bool hidden);

	/// <summary>
	/// Closes a given programa waiting a arbitrary maximum delta time.
	/// </summary>
	/// <param name="name">Name to close.</param>
	/// <returns>Returns true it the process has been closed.</returns>
	bool CloseProcess(string name);

	/// <summary>
	/// Closes a given programa waiting a arbitrary maximum delta time.
	/// </summary>
	/// <param name="name">Name to close.</param>
	/// <param name="waitMilliseconds">Maximum wait time.</param>
	/// <returns>Returns true it the process has been closed.</returns>
	bool CloseProcess(string name, int waitMilliseconds);

	/// <summary>
	/// Kills a given process without waiting.
	/// </summary>
	/// <param name="name">Name to kill.</param>
	/// <returns>Returns true it the proces has been closed.</returns>
	bool KillProcess(string name);

	/// <summary>
	/// Closes all processes waiting a arbitrary maximum delta time.
	/// </summary>
	/// <returns>Returns true it the processes have been closed.</returns>
	bool CloseAll();

	/// <summary>
	/// Closes all processes waiting a arbitrary maximum delta time.
	/// </summary>
	/// <param name="waitMilliseconds">Maximum wait time.</param>
	/// <returns>Returns true it the processes have been closed.</returns>
	bool CloseAll(int waitMilliseconds);

	/// <summary>
	/// Kills all processes without waiting.
	/// </summary>
	/// <returns>Returns true it the processes have been closed.</returns>
	bool KillAll();
}
