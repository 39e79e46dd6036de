/*
 * Abstracts host environment details: a root path, the machine name, and whether a debugger is
 * attached.
 */
namespace Lorronix.Library.Core.Environments;

public interface IEnvironment
{
    string RootPath { get; }

    string MachineName { get; }

    bool IsDebuggerAttached { get; }
}
