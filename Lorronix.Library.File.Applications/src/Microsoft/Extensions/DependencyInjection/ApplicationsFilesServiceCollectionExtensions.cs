/*
 * Wires the applications folder store into dependency injection. Options are bound from
 * configuration, validated at start and get their path expanded. One singleton is then exposed
 * both as the service interface and as a hosted service.
 */
using System.IO.Abstractions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Lorronix.Library.File.Applications.Files;

namespace Microsoft.Extensions.DependencyInjection;

public static class ApplicationsFilesServiceCollectionExtensions
{
    /// <summary>
    /// Registers the applications folder store, hosted so that it builds its map at start, with
    /// <see cref="ApplicationsFileOptions"/> from the "FileService" section.
    /// </summary>
    public static void AddApplicationsFiles(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<ApplicationsFileOptions>(configuration.GetSection("FileService"));
        services.AddSingleton<IValidateOptions<ApplicationsFileOptions>, ValidateApplicationsFileOptions>();
        // Validation runs when the host starts, not at first access to the options.
        services.AddOptionsWithValidateOnStart<ApplicationsFileOptions, ValidateApplicationsFileOptions>();
        services.AddSingleton<IPostConfigureOptions<ApplicationsFileOptions>>(serviceProvider =>
        {
            var environmentVariableProvider = serviceProvider.GetRequiredService<IEnvironmentVariableProvider>();
            var fileSystem = serviceProvider.GetRequiredService<IFileSystem>();
            return new PostConfigureOptions<ApplicationsFileOptions>(Options.Options.DefaultName, options =>
            {
                // Runs after binding. It expands variables such as %ApplicationDataPath% and turns
                // '/' into the platform separator. An empty path is left unchanged.
                if (!string.IsNullOrEmpty(options.ApplicationsPath))
                {
                    options.ApplicationsPath = environmentVariableProvider.ExpandEnvironmentVariables(options.ApplicationsPath)
                        .Replace('/', fileSystem.Path.DirectorySeparatorChar);
                }
            });
        });

        services.AddSingleton<ApplicationsFileService>();
        // Both registrations resolve the same instance, so the map filled in StartAsync is the one
        // callers query.
        services.AddSingleton<IApplicationsFileService>(provider => provider.GetRequiredService<ApplicationsFileService>());
        services.AddHostedService(provider => provider.GetRequiredService<ApplicationsFileService>());
    }
}
