/*
 * Holds the given machine name and root path; debugger state is read on each access.
 */
using System.Diagnostics;

namespace Lorronix.Library.Core.Environments;

public class Environment(string machineName, string rootPath) : IEnvironment
{
    public string RootPath { get; } = rootPath;

    public string MachineName { get; } = machineName;

    public bool IsDebuggerAttached => Debugger.IsAttached;
}
