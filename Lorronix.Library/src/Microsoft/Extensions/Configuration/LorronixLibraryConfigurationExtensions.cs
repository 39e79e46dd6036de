/*
 * Reads data-path settings from a configuration through caller callbacks, post-processes each
 * value and publishes it as an environment variable through an IEnvironmentVariableProvider, also
 * returning it through an out parameter. Both named helpers route into SetEnvironmentVariable,
 * which reads, processes, then sets, in that order. The user path only has environment variables
 * expanded; the application path is also formatted with the version.
 */
namespace Microsoft.Extensions.Configuration;

public static class LorronixLibraryConfigurationExtensions
{
    public const string UserDataPathEnvironmentKey = "UserDataPath";
    public const string ApplicationDataPathEnvironmentKey = "ApplicationDataPath";

    public static void SetUserDataPathEnvironmentVariable(this IConfiguration configuration,
        IEnvironmentVariableProvider environmentVariableProvider,
        Func<IConfiguration, string> userDataPathCallback,
        out string userDataPath)
    {
        SetEnvironmentVariable(configuration,
               environmentVariableProvider,
               _ => userDataPathCallback(_),
               value => environmentVariableProvider.ExpandEnvironmentVariables(value),
               UserDataPathEnvironmentKey,
               out userDataPath);
    }
    public static void SetApplicationDataPathEnvironmentVariable(this IConfiguration configuration,
        IEnvironmentVariableProvider environmentVariableProvider,
        Version applicationVersion,
        Func<IConfiguration, string> applicationDataPathCallback,
        out string applicationDataPath)
    {
        SetEnvironmentVariableWithVersion(configuration,
               environmentVariableProvider,
               applicationVersion,
               _ => applicationDataPathCallback(_),
               ApplicationDataPathEnvironmentKey,
               out applicationDataPath);
    }
    /// <summary>
    /// Expands variables first, then substitutes Major.Minor for format item {0}; e.g. version
    /// 3.4.7 turns "data/{0}" into "data/3.4".
    /// </summary>
    public static void SetEnvironmentVariableWithVersion(this IConfiguration configuration
        , IEnvironmentVariableProvider environmentVariableProvider
        , Version applicationVersion
        , Func<IConfiguration, string> variableProviderCallback
        , string environmentVariableName
        , out string value)
    {
        SetEnvironmentVariable(configuration,
            environmentVariableProvider,
            variableProviderCallback,
            value => string.Format(environmentVariableProvider.ExpandEnvironmentVariables(value), applicationVersion.ToString(2)),
            environmentVariableName,
            out value);
    }

    /// <summary>
    /// The callback receives the configuration passed in, so it sees only the sources present when
    /// that configuration was built.
    /// </summary>
    public static void SetEnvironmentVariable(this IConfiguration configuration,
        IEnvironmentVariableProvider environmentVariableProvider,
        Func<IConfiguration, string> valueProviderCallback,
        Func<string, string> valueProcessCallback,
        string environmentVariableName,
        out string value)
    {
        string propertyValue = valueProviderCallback(configuration);
        value = valueProcessCallback(propertyValue);
        environmentVariableProvider.SetEnvironmentVariable(environmentVariableName, value);
    }
}
