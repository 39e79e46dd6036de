/*
 * Turns a dictionary of loosely typed parameters into a command-line argument string for a Unity
 * process. Each value is looked up by name and converted to the needed type through its string
 * form and a TypeDescriptor converter. The values are then added in a fixed sequence to a
 * CommandLineParameterBuilder, whose Build output is returned. A required name that is missing or
 * null throws InvalidOperationException. Optional values that are absent, null or empty are left
 * out, and boolean flags are emitted without a value only when true.
 */
using System.ComponentModel;

using Lorronix.Communication.CommandLine;

namespace Lorronix.Applications.Unity;

public abstract class UnityArgumentsBuilder : IUnityArgumentsBuilder
{
    /// <summary>
    /// Every parameter is read before anything is built, so a missing or null required value throws
    /// before any argument is added.
    /// </summary>
    public virtual string Build(IDictionary<string, object> parameters)
    {
        var arenaId = GetOptionalParameter<string>(parameters, "ArenaId");
        var avatarName = GetOptionalParameter<string>(parameters, "AvatarName");
        var configurationPath = GetOptionalParameter<string>(parameters, "ConfigurationPath");
        var environmentName = GetRequiredParameter<string>(parameters, "EnvironmentName");
        var extraParameters = GetOptionalParameter<string>(parameters, "ExtraParameters");
        var communicationHost = GetOptionalParameter<string>(parameters, "CommunicationHost");
        var contentHost = GetOptionalParameter<string>(parameters, "ContentHost");
        var identityHost = GetOptionalParameter<string>(parameters, "IdentityHost");
        var networkingHost = GetRequiredParameter<string>(parameters, "NetworkingHost");
        var sessionHost = GetOptionalParameter<string>(parameters, "SessionHost");
        var invisible = GetRequiredParameter<bool>(parameters, "Invisible");
        var locale = GetRequiredParameter<string>(parameters, "Locale");
        var machineName = GetRequiredParameter<string>(parameters, "MachineName");
        var props = GetOptionalParameter<string>(parameters, "Props");
        var roomPlayer = GetOptionalParameter<bool?>(parameters, "RoomPlayer");
        var sessionId = GetOptionalParameter<string>(parameters, "SessionId");
        var tracker = GetOptionalParameter<int?>(parameters, "Tracker");
        var handTracker = GetOptionalParameter<int?>(parameters, "HandTracker");
        var userConfigurationPath = GetOptionalParameter<string>(parameters, "UserConfigurationPath");
        var enabledCapabilities = GetOptionalParameter<string>(parameters, "EnabledCapabilities");
        var disabledCapabilities = GetOptionalParameter<string>(parameters, "DisabledCapabilities");

        var commandLineArgumentsBuilder = new CommandLineParameterBuilder();

        if (!string.IsNullOrEmpty(arenaId))
        {
            // Wrapped in double quotes so a value with spaces stays one argument; environment,
            // locale, props, host and capability values are not quoted.
            commandLineArgumentsBuilder.AddParameter("--arenaId", $"\"{arenaId}\"");
        }
        if (!string.IsNullOrEmpty(avatarName))
        {
            commandLineArgumentsBuilder.AddParameter("--avatarName", $"\"{avatarName}\"");
        }
        if (!string.IsNullOrEmpty(configurationPath))
        {
            commandLineArgumentsBuilder.AddParameter("--configurationPath", $"\"{configurationPath}\"");
        }

        // Always added, since a missing or null value already threw; an empty string still passes
        // conversion and is added.
        commandLineArgumentsBuilder.AddParameter("--environmentName", environmentName);

        // Whitespace-only extra parameters are skipped too, unlike the other optional strings,
        // which are skipped only when null or empty; the rest is handed over as a raw list rather
        // than one named option.
        if (!string.IsNullOrWhiteSpace(extraParameters))
        {
            commandLineArgumentsBuilder.AddRawParameterList(extraParameters);
        }

        ProcessHosts(
            commandLineArgumentsBuilder,
            communicationHost,
            contentHost,
            identityHost,
            networkingHost,
            sessionHost
        );

        // A flag with no value, present only when Invisible converts to true.
        if (invisible)
        {
            commandLineArgumentsBuilder.AddParameter("--invisible");
        }

        commandLineArgumentsBuilder
            .AddParameter("--locale", locale)
            .AddParameter("--machineName", $"\"{machineName}\"");

        if (!string.IsNullOrEmpty(props))
        {
            commandLineArgumentsBuilder.AddParameter("--props", props);
        }

        // RoomPlayer is nullable, so both false and an absent entry leave the flag out.
        if (roomPlayer == true)
        {
            commandLineArgumentsBuilder.AddParameter("--roomPlayer");
        }

        if (!string.IsNullOrEmpty(sessionId))
        {
            commandLineArgumentsBuilder.AddParameter("--sessionId", $"\"{sessionId}\"");
        }
        // Example: a stored int 3 becomes "3", converts back to 3 and yields --tracker 3; an
        // absent Tracker adds nothing.
        if (tracker.HasValue)
        {
            commandLineArgumentsBuilder.AddParameter("--tracker", tracker.Value);
        }
        if (handTracker.HasValue)
        {
            commandLineArgumentsBuilder.AddParameter("--handTracker", handTracker.Value);
        }
        if (!string.IsNullOrEmpty(userConfigurationPath))
        {
            commandLineArgumentsBuilder.AddParameter("--userConfigurationPath", $"\"{userConfigurationPath}\"");
        }

        ProcessCapabilities(
            commandLineArgumentsBuilder,
            enabledCapabilities,
            disabledCapabilities
        );

        return commandLineArgumentsBuilder.Build();
    }

    /// <summary>
    /// NetworkingHost is the only host always added; the other four are added only when non-empty.
    /// </summary>
    private static void ProcessHosts(
        CommandLineParameterBuilder commandLineArgumentsBuilder,
        string? communicationHost,
        string? contentHost,
        string? identityHost,
        string networkingHost,
        string? sessionHost
    )
    {
        if (!string.IsNullOrEmpty(communicationHost))
        {
            commandLineArgumentsBuilder.AddParameter("--communicationHost", communicationHost);
        }

        if (!string.IsNullOrEmpty(contentHost))
        {
            commandLineArgumentsBuilder.AddParameter("--contentHost", contentHost);
        }

        if (!string.IsNullOrEmpty(identityHost))
        {
            commandLineArgumentsBuilder.AddParameter("--identityHost", identityHost);
        }

        commandLineArgumentsBuilder.AddParameter("--networkingHost", networkingHost);

        if (!string.IsNullOrEmpty(sessionHost))
        {
            commandLineArgumentsBuilder.AddParameter("--sessionHost", sessionHost);
        }
    }

    /// <summary>
    /// Each capability list is passed unquoted, and only when non-empty.
    /// </summary>
    private static void ProcessCapabilities(
        CommandLineParameterBuilder commandLineParameterBuilder,
        string? enabledCapabilities,
        string? disabledCapabilities
    )
    {
        if (!string.IsNullOrEmpty(enabledCapabilities))
        {
            commandLineParameterBuilder.AddParameter("--enabledCapabilities", $"{enabledCapabilities}");
        }

        if (!string.IsNullOrEmpty(disabledCapabilities))
        {
            commandLineParameterBuilder.AddParameter("--disabledCapabilities", $"{disabledCapabilities}");
        }
    }

    /// <summary>
    /// Separates a missing key from a value that is null or not a T. For example, no "Locale" entry
    /// throws "Must contain the parameter Locale", while a null value throws "Must contain a value:
    /// Locale -&gt; " with nothing after the arrow.
    /// </summary>
    private static T GetRequiredParameter<T>(IDictionary<string, object> parameters, string parameterName)
    {
        if (parameters.ContainsKey(parameterName))
        {
            var parameter = GetParameter<T>(parameters, parameterName);
            if (parameter is T value)
            {
                return value;
            }
            else
            {
                throw new InvalidOperationException($"Must contain a value: {parameterName} -> {parameter}");
            }
        }
        else
        {
            throw new InvalidOperationException($"Must contain the parameter {parameterName}");
        }
    }

    /// <summary>
    /// Absent or null entries give default(T), which is null for the strings and nullables used
    /// here. A FormatException during conversion still surfaces as InvalidOperationException rather
    /// than being treated as absent.
    /// </summary>
    private static T? GetOptionalParameter<T>(IDictionary<string, object> parameters, string parameterName)
    {
        if (parameters.ContainsKey(parameterName))
        {
            var parameter = GetParameter<T>(parameters, parameterName);
            return parameter is T value ? value : default;
        }

        return default;
    }

    /// <summary>
    /// Converts through the string form even when the stored value already has type T; for example,
    /// a boxed true becomes "True" and is parsed back by the bool converter.
    /// </summary>
    private static object? GetParameter<T>(IDictionary<string, object> parameters, string parameterName)
    {
        try
        {
            var parameterValue = parameters[parameterName];

            if (parameterValue == null)
            {
                return null;
            }

            var parameterStringValue = parameterValue.ToString()!;
            return TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(parameterStringValue);
        }
        catch (FormatException)
        {
            // Only FormatException is mapped here; other exceptions from a converter propagate
            // unchanged.
            throw new InvalidOperationException(
                $"The parameter {parameterName} could not be parsed, incorrect format");
        }
    }
}
