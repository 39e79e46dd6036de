using System.IO.Abstractions;
using System.Runtime.Versioning;

namespace Lorronix.Library.Processes;

/// <summary>The launched program on Windows, where a kill also ends the child processes it started.</summary>
[SupportedOSPlatform("windows")]
public class WindowsProcess(IFileSystem fileSystem, string path, string arguments, IDictionary<string, string> environmentVariables, bool hidden, bool hasGui)
    : LorronixProcess(fileSystem, path, arguments, environmentVariables, hidden, hasGui)
{
    public override void Kill()
    {
        _process?.Kill(true);
    }
}
