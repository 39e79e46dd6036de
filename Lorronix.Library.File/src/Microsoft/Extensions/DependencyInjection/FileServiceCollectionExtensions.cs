/*
 * Registers the file services, with options bound from the FileService configuration section,
 * validated at start and post-configured. Post-configuration turns the configured data paths into
 * concrete ones. The application data path first gets the version put in, then both paths have
 * environment variables expanded and '/' replaced by the platform separator. AddUserSettings adds
 * the user settings services, with one UserSettingsService instance serving as both reader and
 * writer.
 */
using System.Globalization;
using System.IO.Abstractions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Lorronix.Library.File;
using Lorronix.Library.File.Files;
using FileOptions = Lorronix.Library.File.Files.FileOptions;
using Lorronix.Library.File.UserSettings;

namespace Microsoft.Extensions.DependencyInjection;

public static class FileServiceCollectionExtensions
{
    /// <summary>
    /// Registers the file service, the downloader with its named client and <see cref="FileOptions"/>
    /// from the "FileService" section. The data paths get the application version put in for "{0}"
    /// and environment variables expanded.
    /// </summary>
    public static void AddFiles(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<FileOptions>(configuration.GetSection("FileService"));
        services.AddSingleton<IValidateOptions<FileOptions>, ValidateFileOptions>();
        services.AddOptionsWithValidateOnStart<FileOptions, ValidateFileOptions>();
        services.AddSingleton<IPostConfigureOptions<FileOptions>>(serviceProvider =>
        {
            var environmentVariableProvider = serviceProvider.GetRequiredService<IEnvironmentVariableProvider>();
            var fileSystem = serviceProvider.GetRequiredService<IFileSystem>();
            // Shared by both paths, e.g. "%LOCALAPPDATA%/App" becomes the variable's value
            // followed by "\App" on Windows.
            string Expand(string value) => environmentVariableProvider.ExpandEnvironmentVariables(value)
                .Replace('/', fileSystem.Path.DirectorySeparatorChar);

            return new PostConfigureOptions<FileOptions>(Options.Options.DefaultName, options =>
            {
                // Empty or missing paths are left as they are, and for the application data path
                // the version step is skipped as well.
                if (!string.IsNullOrEmpty(options.UserDataPath))
                {
                    options.UserDataPath = Expand(options.UserDataPath);
                }

                if (!string.IsNullOrEmpty(options.ApplicationDataPath))
                {
                    if (options.ApplicationVersionProvider is not null)
                    {
                        // The version goes in before expansion, e.g. "data/{0}" with version "3.2"
                        // gives "data/3.2"; other braces in the path make string.Format throw
                        // FormatException.
                        options.ApplicationDataPath = string.Format(CultureInfo.InvariantCulture,
                            options.ApplicationDataPath, options.ApplicationVersionProvider(serviceProvider));
                    }

                    options.ApplicationDataPath = Expand(options.ApplicationDataPath);
                }
            });
        });

        // TryAdd leaves any IFileSystem registered earlier in place.
        services.TryAddSingleton<IFileSystem, FileSystem>();
        services.AddSingleton<IFileService, FileService>();
        services.AddSingleton<IFileDownloader, FileDownloader>();
        // Registers a named HttpClient with default settings under the downloader's constant name.
        services.AddHttpClient(Constants.FileDownloaderHttpClientName);
    }

    /// <summary>
    /// Registers the reader, writer and resolver of the user settings file; needs <see cref="AddFiles"/>.
    /// </summary>
    public static void AddUserSettings(this IServiceCollection services)
    {
        // Also registered here, so AddUserSettings works on its own; TryAdd keeps a single
        // registration.
        services.TryAddSingleton<IFileSystem, FileSystem>();
        services.AddSingleton<IUserSettingsResolverService, UserSettingsResolverService>();
        services.AddSingleton<UserSettingsService>();
        // Both interfaces resolve to the one UserSettingsService, so the writer and the reader are
        // the same instance.
        services.AddSingleton<IUserSettingsWriterService>(provider => provider.GetRequiredService<UserSettingsService>());
        services.AddSingleton<IUserSettingReaderService>(provider => provider.GetRequiredService<UserSettingsService>());
    }
}
