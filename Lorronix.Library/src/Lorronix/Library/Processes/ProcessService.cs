/*
 * Keeps launched processes keyed by caller-chosen names and controls them by name. A name is
 * reserved under the lock before its process starts. An exit removes the entry and raises
 * OnProcessExited. Close and kill look up the process under the lock but act on it outside it. The
 * bulk operations work on a snapshot of names, so exits during a loop don't break it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Processes.Events;

namespace Lorronix.Library.Processes;

/// <summary>
/// Tracks launched programs by name; the map is a plain Dictionary guarded by a lock, because exit
/// events arrive on other threads.
/// </summary>
internal sealed class ProcessService : IProcessService
{
	public event EventHandler<ProcessExitedEventArgs> OnProcessExited = (_, _) => { };

	private readonly IFileSystem _fileSystem;
	private readonly IProcessFactory _processFactory;
	private readonly ILogger<ProcessService> _logger;
	private readonly ProcessOptions _processOptions;

	/// <summary>
	/// Names are compared ordinally, so "App" and "app" are separate entries.
	/// </summary>
	private readonly Dictionary<string, IProcess> _processMap = new(StringComparer.Ordinal);
	private readonly object _processMapLock = new();


	public ProcessService(IFileSystem fileSystem, IProcessFactory processFactory, ILogger<ProcessService> logger, IOptions<ProcessOptions> processOptionsAccessor)
	{
		_fileSystem = fileSystem;
		_processFactory = processFactory;
		_logger = logger;
		_processOptions = processOptionsAccessor.Value;
	}

	public bool ProcessExists(string path)
	{
		return _fileSystem.File.Exists(path);
	}

	public bool ProcessExistsByName(string name)
	{
		lock (_processMapLock)
		{
			return _processMap.ContainsKey(name);
		}
	}

	private bool TryGetProcess(string name, [NotNullWhen(true)] out IProcess? process)
	{
		lock (_processMapLock)
		{
			return _processMap.TryGetValue(name, out process);
		}
	}

	private List<string> GetProcessNames()
	{
		lock (_processMapLock)
		{
			return new List<string>(_processMap.Keys);
		}
	}


	public bool LaunchProcess(string name, string path, string arguments, IDictionary<string, string> environmentVariables, bool hidden)
	{
		IProcess process;
		lock (_processMapLock)
		{
			if (_processMap.ContainsKey(name))
			{
				_logger.LogInformation("Trying to launch process: {Name} that has already been launched. Aborting.", name);
				return false;
			}


			// hasGui is always true here, so every close first tries CloseMainWindow.
			process = _processFactory.Create(path, arguments, environmentVariables, hidden, true);

			_logger.LogInformation("Launching process: {Name} [Path = {Path}] [Arguments = {Arguments}] [Hidden = {Hidden}]", name, path, arguments,
				hidden);
			// Adding the entry inside the same lock as the ContainsKey check means two concurrent
			// launches with one name can't both succeed.
			_processMap.Add(name, process);
		}

		// The handler is attached before Start, so it is already in place when the process
		// forwards its exit.
		process.OnExited += ProcessExit;

		try
		{
			process.Start();
		}
		catch
		{
			// On a failed start, the handler and the reserved name are removed so the name can be
			// launched again, and the exception is rethrown.
			process.OnExited -= ProcessExit;
			lock (_processMapLock)
			{
				_processMap.Remove(name);
			}
			throw;
		}

		return true;
	}

	private void ProcessExit(object? sender, EventArgs e)
	{
		(sender as IProcess)!.OnExited -= ProcessExit;

		string name;
		int exitCode;
		lock (_processMapLock)
		{
			// The map is keyed by name, so the entry for the exiting process is found by a linear
			// search on reference equality.
			name = _processMap.FirstOrDefault(entry => entry.Value == sender).Key;
			exitCode = _processMap.FirstOrDefault(entry => entry.Value == sender).Value.ExitCode;

			_logger.LogInformation("Process exited: {Name}", name);
			_processMap.Remove(name);
		}

		// Raised after the lock is released, so subscribers don't run while holding it.
		OnProcessExited(this, new ProcessExitedEventArgs(name, exitCode));
	}

	public bool CloseProcess(string name)
	{
		// CloseWait is in seconds; with the default of 5, this waits 5000 ms.
		return CloseProcess(name, _processOptions.CloseWait * 1000);
	}

	public bool CloseProcess(string name, int waitMilliseconds)
	{
		if (TryGetProcess(name, out IProcess? process))
		{
			try
			{
				_logger.LogInformation("Trying to close process: {Name}", name);
				// The entry stays in the map even after a successful close; it is removed only
				// when the exit event reaches ProcessExit.
				bool processClosed = process.Close(waitMilliseconds);
				if (processClosed)
				{
					_logger.LogInformation("Process closed: {Name}", name);
				}
				else
				{
					_logger.LogError("Could not close process, timeout reached ({Timeout}): {Name}", waitMilliseconds, name);
				}

				return processClosed;
			}
			catch (Exception e)
			{
				_logger.LogError(e, "Could not close process: {Name}", name);
				return false;
			}
		}

		_logger.LogError("Process not found: {Name}", name);
		return false;
	}

	public bool KillProcess(string name)
	{
		if (TryGetProcess(name, out IProcess? process))
		{
			try
			{
				_logger.LogInformation("Trying to kill process: {Name}", name);
				process.Kill();
				_logger.LogInformation("Process killed: {Name}", name);
				return true;
			}
			catch (Exception e)
			{
				_logger.LogError(e, "Could not kill process: {Name}", name);
				return false;
			}
		}

		_logger.LogError("Process not found: {Name}", name);
		return false;
	}

	public bool CloseAll()
	{
		return CloseAll(_processOptions.CloseWait * 1000);
	}

	public bool CloseAll(int waitMilliseconds)
	{
		var closedAll = true;
		// Works on a copy of the names because exit handlers may remove entries during the loop;
		// &= still tries every process, and an empty map yields true.
		foreach (string processName in GetProcessNames())
		{
			closedAll &= CloseProcess(processName, waitMilliseconds);
		}

		return closedAll;
	}

	public bool KillAll()
	{
		var killedAll = true;
		// Same snapshot approach as CloseAll: every kill is tried, and any single failure makes
		// the result false.
		foreach (string processName in GetProcessNames())
		{
			killedAll &= KillProcess(processName);
		}

		return killedAll;
	}
}
