using System.ComponentModel;

namespace Lorronix.Library.Processes;

/// <summary>
/// Defines a factory that produces <see cref="IProcess"/> instances.
/// </summary>
public interface IProcessFactory
{
  /// <summary>
  /// Creates a <see cref="IProcess"/> instance.
  /// </summary>
  /// <param name="path">Path (.exe) to launch.</param>
  /// <param name="arguments">Arguments to launch the program.</param>
  /// <param name="environmentVariables">Environment variables.</param>
  /// <param name="hidden">If set to <see langword="true"/>, displays only service in task manager.</param>
  /// <param name="hasGui">If set to <see langword="true"/> the path has a graphical interface executable.</param>
  /// <exception cref="Win32Exception">
  ///   <para>No application is associated with the specified file for a given verb.</para>
  /// </exception>
  /// <exception cref="FileNotFoundException">
  ///   <para>The path is not recognized.</para>
  /// </exception>
  /// <exception cref="Exception">
  ///   <para>Error creating the process.</para>
  /// </exception>
  /// <returns>The process instance.</returns>
  IProcess Create(string path, string arguments, IDictionary<string, string> environmentVariables, bool hidden, bool hasGui);
}
