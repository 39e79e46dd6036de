// ReSharper disable once CheckNamespace
namespace System;

/// <summary>
/// Lets callers read process-wide environment data through an interface instead of Environment.
/// </summary>
public interface IEnvironmentProvider
{
    string NewLine { get; }

    string? ProcessPath { get; }

    string[] GetCommandLineArgs();
}

public interface IEnvironmentVariableProvider
{
    string ExpandEnvironmentVariables(string name);

    void SetEnvironmentVariable(string variable, string? value);
}

/// <summary>Reads the process environment through <see cref="Environment" />.</summary>
public class SystemEnvironmentProvider : IEnvironmentProvider, IEnvironmentVariableProvider
{
    public string NewLine => Environment.NewLine;

    /// <summary>
    /// Can be null when the path of the running executable is unknown.
    /// </summary>
    public string? ProcessPath => Environment.ProcessPath;

    /// <summary>
    /// The first element is the program name, followed by the arguments.
    /// </summary>
    public string[] GetCommandLineArgs() => Environment.GetCommandLineArgs();

    /// <summary>
    /// Replaces each %NAME% with its value; unknown names stay as written.
    /// </summary>
    public string ExpandEnvironmentVariables(string name) => Environment.ExpandEnvironmentVariables(name);

    /// <summary>
    /// A null or empty value removes the variable for this process.
    /// </summary>
    public void SetEnvironmentVariable(string variable, string? value) => Environment.SetEnvironmentVariable(variable, value);
}
