using System.Globalization;

namespace Lorronix.Communication.CommandLine;

/// <summary>
/// Builds a command line from parameters in the order they are added, separated by one space.
/// </summary>
public class CommandLineParameterBuilder
{
    private readonly List<string> _parameters = [];

    public CommandLineParameterBuilder AddParameter(string name)
    {
        _parameters.Add(name);
        return this;
    }

    public CommandLineParameterBuilder AddParameter(string name, string value)
    {
        _parameters.Add(name + " " + value);
        return this;
    }

    public CommandLineParameterBuilder AddParameter(string name, int value) =>
        AddParameter(name, value.ToString(CultureInfo.InvariantCulture));

    public CommandLineParameterBuilder AddRawParameterList(string parameters)
    {
        _parameters.Add(parameters);
        return this;
    }

    public string Build() => string.Join(' ', _parameters);
}
