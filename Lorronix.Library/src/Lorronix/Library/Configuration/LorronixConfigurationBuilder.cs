/*
 * Assembles the application's layered configuration. JSON settings files and command-line
 * arguments are loaded first and built once, so that callbacks can read the user-data and
 * application-data paths. Those expanded paths are published as process environment variables, and
 * the user-data directory is created if absent. A user configuration file under the
 * application-data path, plus an optional extra user file, is then appended to the same builder,
 * which is returned unbuilt. Later sources override earlier ones, so the user files win over
 * command-line arguments.
 */
using System.IO;
using System.IO.Abstractions;

using Microsoft.Extensions.Configuration;

using Lorronix.Library.Serialization;

namespace Lorronix.Library.Configuration;

public static class LorronixConfigurationBuilder
{
    public static IConfigurationBuilder Build(string[] args, string environmentName,
        string configurationBuilderBasePath, string? configurationPath, string? userConfigurationPath,
        ISerializer serializer, Func<IConfiguration, string?> userDataPathCallback,
        Func<IConfiguration, string?> applicationDataPathCallback)
    {
        IConfigurationBuilder configurationBuilder = InternalBuild(environmentName, configurationBuilderBasePath, configurationPath,
            args);

        // This intermediate build exists only so the callbacks can read the path settings. The
        // caller receives the builder, not this configuration.
        IConfiguration configuration = configurationBuilder.Build();

        // The callback result is taken as non-null. A null return would make
        // ExpandEnvironmentVariables throw ArgumentNullException.
        string userDataPath = Environment.ExpandEnvironmentVariables(userDataPathCallback(configuration)!);
        // Publishing these variables lets the later expansion of userConfigurationPath refer to
        // them as %UserDataPath% or %ApplicationDataPath%.
        Environment.SetEnvironmentVariable("UserDataPath", userDataPath);
        string applicationDataPath = Environment.ExpandEnvironmentVariables(applicationDataPathCallback(configuration)!);
        Environment.SetEnvironmentVariable("ApplicationDataPath", applicationDataPath);

        EnsureUserDataPath(ref userDataPath);

        return InternalBuildWithUserDataPath(configurationBuilder, applicationDataPath, userConfigurationPath, serializer);
    }

    private static IConfigurationBuilder InternalBuild(string environmentName,
        string configurationBuilderBasePath, string? configurationPath, string[] args)
    {
        // The base and environment files are required, so a missing one makes Build fail. The
        // custom file is optional.
        IConfigurationBuilder configurationBuilder = new ConfigurationBuilder()
            .SetBasePath(configurationBuilderBasePath)
            .AddJsonFile("appsettings.json")
            .AddJsonFile("appsettings." + environmentName + ".json")
            .AddJsonFile("appsettings.custom.json", true);

        if (!string.IsNullOrEmpty(configurationPath)) configurationBuilder.AddJsonFile(Environment.ExpandEnvironmentVariables(configurationPath));

        configurationBuilder.AddCommandLine(args);

        return configurationBuilder;
    }

    private static IConfigurationBuilder InternalBuildWithUserDataPath(IConfigurationBuilder configurationBuilder,
        string applicationDataPath, string? userConfigurationPath, ISerializer serializer)
    {
        // The returned path is added as a required JSON source, so that file must exist when the
        // builder is finally built.
        string userConfigurationFilePath = configurationBuilder
            .TryToCreateUserConfigurationFile(new FileSystem(), Environment.ExpandEnvironmentVariables(applicationDataPath));

        configurationBuilder.AddJsonFile(userConfigurationFilePath);

        if (!string.IsNullOrEmpty(userConfigurationPath))
            configurationBuilder.AddJsonFile(Environment.ExpandEnvironmentVariables(userConfigurationPath));

        return configurationBuilder;
    }

    private static void EnsureUserDataPath(ref string userDataPath)
    {
        // CreateDirectory also creates any missing parent folders.
        if (!Directory.Exists(userDataPath)) Directory.CreateDirectory(userDataPath);
    }
}
