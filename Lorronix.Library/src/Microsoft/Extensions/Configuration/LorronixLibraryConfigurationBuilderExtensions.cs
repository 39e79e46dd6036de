/*
 * Registers JSON configuration files on a configuration builder, inserting each one just ahead of
 * the first environment-variables source so environment variables still override file values. The
 * two outer overloads get the user data path and application data directory lazily, building a
 * temporary configuration at most once through a captured variable and restoring each file
 * source's FileProvider, Path and OnLoadException afterwards, since building can fill defaults
 * into them. The core overload adds the explicit configuration file, creates each missing user
 * settings file as "{}" in each application data directory and adds it, then adds the user
 * configuration file. Each insertion lands after the files inserted before it, so later files
 * override earlier ones.
 */
using Microsoft.Extensions.FileProviders;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Lorronix.Library.Serialization.Json;

namespace Microsoft.Extensions.Configuration;

public static class LorronixLibraryConfigurationBuilderExtensions
{
    /// <summary>
    /// Always placed first in the supported file names and added as non-optional.
    /// </summary>
    private const string DefaultAppSettingsFileName = "appsettings.json";
    /// <summary>
    /// Passes no extra file names, so only the default settings file is created and added per
    /// directory.
    /// </summary>
    public static IConfigurationBuilder SetupLorronixFiles(this IConfigurationBuilder configurationBuilder, string? configurationFilePath, string userConfigurationFilePath, IEnvironmentVariableProvider environmentVariableProvider, Func<string, IFileProvider?> fileProviderProvider, IFileSystem fileSystem, Version applicationVersion, Func<IConfiguration, string> userDataPathCallback, Func<IConfiguration, string> applicationDataPathCallback)
        => configurationBuilder.SetupLorronixFiles(configurationFilePath, userConfigurationFilePath, environmentVariableProvider, fileProviderProvider, fileSystem, applicationVersion, userDataPathCallback, applicationDataPathCallback, []);

    public static IConfigurationBuilder SetupLorronixFiles(this IConfigurationBuilder configurationBuilder, string? configurationFilePath, string userConfigurationFilePath, IEnvironmentVariableProvider environmentVariableProvider, Func<string, IFileProvider?> fileProviderProvider, IFileSystem fileSystem, Version applicationVersion, Func<IConfiguration, string> userDataPathCallback, Func<IConfiguration, string> applicationDataPathCallback, IEnumerable<(string FileName, bool Optional)> additionalSupportedFileNames)
    {
        // Shared by both callbacks so Build runs at most once. The core overload calls the user
        // data callback first, after the explicit configuration file is added but before any user
        // settings files, so that is what the temporary configuration sees.
        IConfiguration? temporaryConfiguration = null;
        return configurationBuilder.SetupLorronixFiles(
            configurationFilePath,
            userConfigurationFilePath,
            environmentVariableProvider,
            fileProviderProvider,
            fileSystem,
            () =>
            {
                // Snapshot before Build and restore after, so the real build later starts from the
                // sources' unmodified values.
                var fileConfigurationSourcesDefaultMap = configurationBuilder.SaveFileConfigurationSourceDefaults();
                temporaryConfiguration ??= configurationBuilder.Build();
                // Also publishes the path as the UserDataPath environment variable, which the
                // later user configuration file path can then expand.
                temporaryConfiguration.SetUserDataPathEnvironmentVariable(environmentVariableProvider, _ => userDataPathCallback(_), out string userDataPath);
                configurationBuilder.RestoreFileConfigurationSourceDefaults(fileConfigurationSourcesDefaultMap);
                return userDataPath;
            },
            () =>
            {
                var fileConfigurationSourcesDefaultMap = configurationBuilder.SaveFileConfigurationSourceDefaults();
                temporaryConfiguration ??= configurationBuilder.Build();
                temporaryConfiguration.SetApplicationDataPathEnvironmentVariable(environmentVariableProvider, applicationVersion, _ => applicationDataPathCallback(_), out string applicationDataPath);
                configurationBuilder.RestoreFileConfigurationSourceDefaults(fileConfigurationSourcesDefaultMap);
                // Exactly one directory, so each supported file name is created and added once.
                return [applicationDataPath];
            },
            [(DefaultAppSettingsFileName, false), .. additionalSupportedFileNames]);
    }

    public static IConfigurationBuilder SetupLorronixFiles(this IConfigurationBuilder configurationBuilder, string? configurationFilePath, string userConfigurationFilePath, IEnvironmentVariableProvider environmentVariableProvider, Func<string, IFileProvider?> fileProviderProvider, IFileSystem fileSystem, Func<string> userDataPathProviderCallback, Func<IEnumerable<string>> userAppSettingsDirectoryPathsProviderCallback, IEnumerable<(string FileName, bool Optional)> supportedFileNames)
    {
        // Skipped for null or empty; otherwise non-optional, so a missing file makes the final
        // Build fail.
        configurationBuilder.TryToAddJsonFileBeforeEnvironmentVariables(environmentVariableProvider, fileProviderProvider, fileSystem, configurationFilePath);
        string userDataPath = userDataPathProviderCallback();
        IEnumerable<string> userAppSettingsDirectoryPaths = userAppSettingsDirectoryPathsProviderCallback();
        fileSystem.EnsureDirectory(userDataPath);
        foreach (string userAppSettingsDirectoryPath in userAppSettingsDirectoryPaths)
        {
            foreach ((string fileName, bool optional) in supportedFileNames)
            {
                // Directories outer, file names inner: with directories D1, D2 and files A, B the
                // order is D1/A, D1/B, D2/A, D2/B, and later entries win.
                string userAppSettingsPath = configurationBuilder.TryToCreateUserConfigurationFile(fileSystem, userAppSettingsDirectoryPath, fileName);
                configurationBuilder.AddJsonFileBeforeEnvironmentVariables(fileProviderProvider, fileSystem, userAppSettingsPath, optional);
            }
        }

        // Added last, so it overrides every file added above while still sitting below environment
        // variables; its path is expanded after the callbacks have set their variables.
        configurationBuilder.TryToAddJsonFileBeforeEnvironmentVariables(environmentVariableProvider, fileProviderProvider, fileSystem, userConfigurationFilePath);

        return configurationBuilder;
    }
    private static void TryToAddJsonFileBeforeEnvironmentVariables(this IConfigurationBuilder configurationBuilder, IEnvironmentVariableProvider environmentVariableProvider, Func<string, IFileProvider?> fileProviderProvider, IFileSystem fileSystem, string? filePath)
    {
        if (!string.IsNullOrEmpty(filePath))
        {
            configurationBuilder.AddJsonFileBeforeEnvironmentVariables(fileProviderProvider, fileSystem, environmentVariableProvider.ExpandEnvironmentVariables(filePath), false);
        }
    }

    private static void AddJsonFileBeforeEnvironmentVariables(this IConfigurationBuilder configurationBuilder, Func<string, IFileProvider?> fileProviderProvider, IFileSystem fileSystem, string path, bool optional)
    {
        // Precondition: the builder must already hold an environment-variables source, otherwise
        // First throws InvalidOperationException.
        int environmentVariablesPosition = configurationBuilder.Sources.IndexOf(configurationBuilder.Sources.OfType<Extensions.Configuration.EnvironmentVariables.EnvironmentVariablesConfigurationSource>().First());
        Extensions.Configuration.Json.JsonConfigurationSource jsonConfigurationSource = new()
        {
            Path = path,
            Optional = optional,
            ReloadOnChange = false
        };
        jsonConfigurationSource.ResolveFileProvider(fileSystem, path, fileProviderProvider);
        // Inserting at that index pushes the environment source down one, so the next insertion
        // goes after this file.
        configurationBuilder.Sources.Insert(environmentVariablesPosition, jsonConfigurationSource);
    }

    /// <summary>
    /// For a rooted path with no provider yet, walks up to the nearest existing directory and moves
    /// the missing segments into the relative Path. E.g. /a/b/c.json where only /a exists gives
    /// provider root /a and Path b/c.json.
    /// </summary>
    private static void ResolveFileProvider(this FileConfigurationSource fileConfigurationSource, IFileSystem fileSystem, string? path, Func<string, IFileProvider?> fileProviderProvider)
    {
        if (fileConfigurationSource.FileProvider is null && !string.IsNullOrEmpty(path) && fileSystem.Path.IsPathRooted(path))
        {
            string? normalizedDirectoryName = fileSystem.Path.GetDirectoryName(path);
            string normalizedFileName = fileSystem.Path.GetFileName(path);
            while (!string.IsNullOrEmpty(normalizedDirectoryName) && !fileSystem.Directory.Exists(normalizedDirectoryName))
            {
                normalizedFileName = fileSystem.Path.Combine(fileSystem.Path.GetFileName(normalizedDirectoryName), normalizedFileName);
                normalizedDirectoryName = fileSystem.Path.GetDirectoryName(normalizedDirectoryName);
            }

            // If no ancestor exists, the provider stays null and Path is left unchanged.
            if (fileSystem.Directory.Exists(normalizedDirectoryName))
            {
                fileConfigurationSource.FileProvider = fileProviderProvider(normalizedDirectoryName);
                fileConfigurationSource.Path = normalizedFileName;
            }
        }
    }

    /// <summary>
    /// The file name may contain subdirectories, so the directory of the combined path is created,
    /// not just directoryPath.
    /// </summary>
    internal static string TryToCreateUserConfigurationFile(this IConfigurationBuilder _, IFileSystem fileSystem, string directoryPath, string fileName)
    {
        string userConfigurationFilePath = fileSystem.Path.Combine(directoryPath, fileName);
        string? userConfigurationFileDirectoryPath = fileSystem.Path.GetDirectoryName(userConfigurationFilePath);
        fileSystem.EnsureDirectory(userConfigurationFileDirectoryPath);
        TryToCreateUserConfigurationFile(fileSystem, userConfigurationFilePath);
        return userConfigurationFilePath;
    }
    private static void TryToCreateUserConfigurationFile(IFileSystem fileSystem, string userAppSettingsPath)
    {
        // Existing files are never overwritten, so user edits persist.
        if (!fileSystem.File.Exists(userAppSettingsPath))
        {
            // An empty JSON object gives a valid file that contributes no keys.
            fileSystem.File.WriteAllText(userAppSettingsPath, "{}");
        }
    }

    private static void EnsureDirectory(this IFileSystem fileSystem, string? directoryPath)
    {
        if (!fileSystem.Directory.Exists(directoryPath))
        {
            fileSystem.Directory.CreateDirectory(directoryPath);
        }
    }

    /// <summary>
    /// Wraps the serialized value in an object under key and adds it as a stream source at the end,
    /// after environment variables, so it overrides them. E.g. key "Foo" with a value serializing
    /// to {"A":1} yields { "Foo": {"A":1} }, readable as Foo:A.
    /// </summary>
    public static IConfigurationBuilder AddDataAsJson<T>(this IConfigurationBuilder configurationBuilder, ISystemTextJsonSerializer systemTextJsonSerializer, JsonTypeInfo<T> jsonTypeInfo, string key, T value)
    {
        string jsonValue = systemTextJsonSerializer.Serialize(value, jsonTypeInfo);
        string jsonText = $@"{{ ""{key}"": {jsonValue} }}";
        configurationBuilder.AddJsonStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(jsonText)));
        return configurationBuilder;
    }

#pragma warning disable IL2026
    /// <summary>
    /// Captures the three properties that building a file source can fill in, keyed by each source
    /// instance.
    /// </summary>
    private static Dictionary<FileConfigurationSource, (IFileProvider? FileProvider, string? Path, Action<FileLoadExceptionContext>? OnLoadException)> SaveFileConfigurationSourceDefaults(this IConfigurationBuilder configurationBuilder)
    {
        Dictionary<FileConfigurationSource, (IFileProvider? FileProvider, string? Path, Action<FileLoadExceptionContext>? OnLoadException)> map = [];
        foreach (var fileConfigurationSource in configurationBuilder.Sources.OfType<FileConfigurationSource>())
        {
            map.Add(fileConfigurationSource, (fileConfigurationSource.FileProvider, fileConfigurationSource.Path, fileConfigurationSource.OnLoadException));
        }

        return map;
    }
    /// <summary>
    /// Precondition: every file source must have been captured by the matching save call, or the
    /// indexer throws KeyNotFoundException; the callbacks add no sources between the two calls.
    /// </summary>
    private static void RestoreFileConfigurationSourceDefaults(this IConfigurationBuilder configurationBuilder, Dictionary<FileConfigurationSource, (IFileProvider? FileProvider, string? Path, Action<FileLoadExceptionContext>? OnLoadException)> map)
    {
        foreach (var fileConfigurationSource in configurationBuilder.Sources.OfType<FileConfigurationSource>())
        {
            fileConfigurationSource.FileProvider = map[fileConfigurationSource].FileProvider;
            fileConfigurationSource.Path = map[fileConfigurationSource].Path;
            fileConfigurationSource.OnLoadException = map[fileConfigurationSource].OnLoadException;
        }
    }
#pragma warning restore IL2026
}
