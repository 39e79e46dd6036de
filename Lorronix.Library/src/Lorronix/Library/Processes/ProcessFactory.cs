/*
 * Chooses the IProcess implementation by operating system. Every instance gets the same injected
 * file system, which it uses to work out the working directory from the path.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;

namespace Lorronix.Library.Processes;

internal sealed class ProcessFactory : IProcessFactory
{
	private readonly IFileSystem _fileSystem;

	public ProcessFactory(IFileSystem fileSystem)
	{
		_fileSystem = fileSystem;
	}

	/// <summary>
	/// Passes hasGui through unchanged, so the instance decides whether Close tries the main window
	/// first.
	/// </summary>
	public IProcess Create(string path, string arguments, IDictionary<string, string> environmentVariables, bool hidden, bool hasGui)
	{
		// Windows gets WindowsProcess; every other platform uses LorronixProcess.
		if (OperatingSystem.IsWindows())
		{
			return new WindowsProcess(_fileSystem, path, arguments, environmentVariables, hidden, hasGui);
		}

		return new LorronixProcess(_fileSystem, path, arguments, environmentVariables, hidden, hasGui);
	}
}
