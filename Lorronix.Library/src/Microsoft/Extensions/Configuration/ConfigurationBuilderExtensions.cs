/*
 * Registers the program's JSON configuration files ahead of the environment-variable source, so
 * environment variables still win, and publishes two resolved data paths as process environment
 * variables. SetupLorronixFiles fixes the order: it adds the base file, runs an interim build that
 * feeds the path callbacks, and exports the paths. Only then does it add the per-user files, so
 * their paths may reference the exported variables. The user appsettings.json is created empty
 * when absent because it is registered as required.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Extensions.Configuration.EnvironmentVariables;
using Microsoft.Extensions.Configuration.Json;
using Lorronix.Library.Serialization.Json;

namespace Microsoft.Extensions.Configuration;

public static class ConfigurationBuilderExtensions
{
    private const string UserDataPathEnvironmentKey = "UserDataPath";
    private const string ApplicationDataPathEnvironmentKey = "ApplicationDataPath";

    /// <summary>
    /// Precondition: the builder must already hold an EnvironmentVariablesConfigurationSource, or
    /// the inserts throw. Resulting precedence, lowest to highest: configurationPath, the user
    /// appsettings.json, userConfigurationPath, then environment variables.
    /// </summary>
    public static IConfigurationBuilder SetupLorronixFiles(
        this IConfigurationBuilder configurationBuilder,
        string configurationPath,
        string userConfigurationPath,
        IFileSystem fileSystem,
        Version applicationVersion,
        Func<IConfiguration, string> userDataPathCallback,
        Func<IConfiguration, string> applicationDataPathCallback)
    {
        configurationBuilder
            .TryToAddJsonFileBeforeEnvironmentVariables(configurationPath)
            .SetEnvironmentVariables(
                applicationVersion,
                configuration => userDataPathCallback(configuration),
                configuration => applicationDataPathCallback(configuration),
                out string userDataPath,
                out string applicationDataPath);

        EnsureDirectory(fileSystem, userDataPath);

        var userAppSettingsPath = configurationBuilder.TryToCreateUserConfigurationFile(fileSystem, applicationDataPath);

        configurationBuilder
            .AddJsonFileBeforeEnvironmentVariables(userAppSettingsPath, false)
            .TryToAddJsonFileBeforeEnvironmentVariables(userConfigurationPath);

        return configurationBuilder;
    }

    public static IConfigurationBuilder AddCustomAppSettingsJsonFile(this IConfigurationBuilder configurationBuilder)
    {
        configurationBuilder
            .AddJsonFileBeforeEnvironmentVariables("appsettings.custom.json");

        return configurationBuilder;
    }

    /// <summary>
    /// Null or empty paths are skipped; any other path is added as required, so a missing file
    /// fails when the configuration is built.
    /// </summary>
    private static IConfigurationBuilder TryToAddJsonFileBeforeEnvironmentVariables(
        this IConfigurationBuilder configurationBuilder, 
        string filePath)
    {
        if (!string.IsNullOrEmpty(filePath))
        {
            configurationBuilder.AddJsonFileBeforeEnvironmentVariables(
                Environment.ExpandEnvironmentVariables(filePath),
                false);
        }

        return configurationBuilder;
    }

    private static IConfigurationBuilder AddJsonFileBeforeEnvironmentVariables(
        this IConfigurationBuilder configurationBuilder,
        string path,
        bool optional = true)
    {
        // Each insert goes at the environment source's current index, which places the new file
        // after files inserted earlier but before environment variables, so later calls override
        // earlier ones; First throws if no such source exists.
        int index = configurationBuilder.Sources.IndexOf(
            configurationBuilder.Sources
                .OfType<EnvironmentVariablesConfigurationSource>()
                .First()
            );

        JsonConfigurationSource source = new()
        {
            Path = path,
            Optional = optional,
            ReloadOnChange = false
        };
        // For an absolute path this gives the source a file provider rooted at the file's
        // directory; relative paths such as appsettings.custom.json are resolved against the
        // builder's file provider at build time.
        source.ResolveFileProvider();

        configurationBuilder.Sources.Insert(index, source);

        return configurationBuilder;
    }

    private static void SetEnvironmentVariables(
        this IConfigurationBuilder configurationBuilder,
        Version applicationVersion,
        Func<IConfiguration, string> userDataPathCallback,
        Func<IConfiguration, string> applicationDataPathCallback,
        out string userDataPath,
        out string applicationDataPath)
    {
        // Builds only the sources registered so far, so the callbacks see values from the base
        // file and from existing environment variables.
        IConfiguration configuration = configurationBuilder.Build();

        userDataPath = Environment.ExpandEnvironmentVariables(userDataPathCallback(configuration));
        Environment.SetEnvironmentVariable(UserDataPathEnvironmentKey, userDataPath);

        applicationDataPath = Environment.ExpandEnvironmentVariables(applicationDataPathCallback(configuration));
        // The application data path may contain a {0} placeholder that receives major.minor; with
        // version 2.5.1 the template "Data\{0}" becomes "Data\2.5".
        applicationDataPath = string.Format(applicationDataPath, applicationVersion.ToString(2));
        Environment.SetEnvironmentVariable(ApplicationDataPathEnvironmentKey, applicationDataPath);
    }

    internal static string TryToCreateUserConfigurationFile(
        this IConfigurationBuilder _, 
        IFileSystem fileSystem, 
        string directoryPath)
    {
        string userAppSettingsPath = fileSystem.Path.Combine(directoryPath, "appsettings.json");
        string userAppSettingsDirectory = fileSystem.Path.GetDirectoryName(userAppSettingsPath)!;

        EnsureDirectory(fileSystem, userAppSettingsDirectory);
        TryToCreateUserConfigurationFile(fileSystem, userAppSettingsPath);

        return userAppSettingsPath;
    }

    private static void TryToCreateUserConfigurationFile(
        IFileSystem fileSystem,
        string userAppSettingsPath)
    {
        // The file is written only when missing, so the required source added afterwards can load
        // and existing user settings are kept.
        if (!fileSystem.File.Exists(userAppSettingsPath))
        {
            fileSystem.File.WriteAllText(userAppSettingsPath, "{}");
        }
    }

    private static void EnsureDirectory(IFileSystem fileSystem, string directoryPath)
    {
        if (!fileSystem.Directory.Exists(directoryPath))
        {
            fileSystem.Directory.CreateDirectory(directoryPath);
        }
    }
    
    /// <summary>
    /// Adds a data object as JSON to the configuration.
    /// </summary>  
    public static IConfigurationBuilder AddDataAsJson<T>(
        this IConfigurationBuilder configurationBuilder, 
        ISystemTextJsonSerializer systemTextJsonSerializer, 
        JsonTypeInfo<T> jsonTypeInfo, 
        string key, 
        T value)
    {
        string jsonValue = systemTextJsonSerializer.Serialize(value, jsonTypeInfo);
        // Wraps the serialized value under one top-level key: key "Options" with value {"A":1}
        // becomes { "Options": {"A":1} }, read back as Options:A. The stream is appended after the
        // environment variables, so these values override them.
        string json = $"{{ \"{key}\": {jsonValue} }}";

        configurationBuilder.AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(json)));

        return configurationBuilder;
    }
}
