/*
 * Wraps System.Diagnostics.Process behind IProcess. The constructor builds the start info once: it
 * copies the environment variables, applies the hidden flags and, for a rooted path, sets the
 * working directory to the executable's folder. Start creates the process and forwards its Exited
 * event as OnExited. Close asks a GUI program to close its main window, then waits for exit. Kill
 * and Dispose act only on a process that Start has created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Abstractions;

namespace Lorronix.Library.Processes;

public class LorronixProcess : IProcess, IDisposable
{
	/// <summary>
	/// Reports int.MinValue when Start was never called or Process.Start returned null.
	/// </summary>
	public int ExitCode => _process?.ExitCode ?? int.MinValue;

	public bool HasExited => _process?.HasExited ?? false;

	/// <summary>
	/// Starts with an empty handler, so invoking it never hits a null delegate.
	/// </summary>
	public event EventHandler OnExited = (_, _) => { };

	private readonly ProcessStartInfo _startInfo;

	protected Process? _process;

	protected readonly bool _hasGui;


	public LorronixProcess(IFileSystem fileSystem, string path, string arguments, IDictionary<string, string> environmentVariables, bool hidden,
		bool hasGui)
	{
		_hasGui = hasGui;

		_startInfo = new ProcessStartInfo
		{
			FileName = path,
			Arguments = arguments,
		};

		foreach (KeyValuePair<string, string> pair in environmentVariables)
		{
			_startInfo.EnvironmentVariables[pair.Key] = pair.Value;
		}

		if (hidden)
		{
			_startInfo.WindowStyle = ProcessWindowStyle.Minimized;
			_startInfo.CreateNoWindow = true;
		}

		// If the process was not launched from the desired folder, we will save that location as the working directory,
		// so any paths used in process startup work as they should
		if (fileSystem.Path.IsPathRooted(path))
		{
			_startInfo.WorkingDirectory = fileSystem.Path.GetDirectoryName(path);
		}
	}

	public void Start()
	{
		_process = Process.Start(_startInfo);

		if (_process != null)
		{
			// Exited is raised only when EnableRaisingEvents is true, so OnExited depends on this
			// assignment.
			_process.EnableRaisingEvents = true;
			_process.Exited += OnProcessExited;
		}
	}

	private void OnProcessExited(object? sender, EventArgs e)
	{
		OnExited?.Invoke(this, EventArgs.Empty);
	}

	public virtual bool Close(int waitMilliseconds)
	{
		if (_hasGui)
		{
			// A false result from CloseMainWindow becomes an exception, which callers must handle,
			// instead of a plain false.
			if (_process?.CloseMainWindow() == false)
				throw new InvalidOperationException("Couldn't close MainWindow for: " + _process.StartInfo.FileName);
		}

		// Returns true when no process exists, because there is nothing left to wait for.
		return _process?.WaitForExit(waitMilliseconds) ?? true;
	}


	public virtual void Kill()
	{
		_process?.Kill();
	}

	#region Dispose

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			_process?.Dispose();
		}
	}

	#endregion
}
