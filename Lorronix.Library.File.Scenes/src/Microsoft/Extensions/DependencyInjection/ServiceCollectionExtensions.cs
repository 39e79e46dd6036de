/*
 * Registers the scene file service and its options for dependency injection. Options are bound
 * from the "FileService" configuration section and validated at startup. A post-configure step
 * then expands environment variables in ScenesPath and turns forward slashes into the platform
 * separator.
 */
using System;
using System.IO.Abstractions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Lorronix.Library.File.Scenes.Files;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static void AddScenesFiles(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddScenesFilesConfiguration(configuration);

        services.AddSingleton<ScenesFileService>();
        // The interface and hosted-service registrations resolve the same singleton, so the index
        // StartAsync fills is the one IScenesFileService callers read.
        services.AddSingleton<IScenesFileService>(provider => provider.GetRequiredService<ScenesFileService>());
        services.AddHostedService(provider => provider.GetRequiredService<ScenesFileService>());
    }
    
    internal static void AddScenesFilesConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<ScenesFileOptions>(configuration.GetSection("FileService"));
        
        // Include options validation to ensure that there is a valid ScenesPath at application startup.
        services.AddSingleton<IValidateOptions<ScenesFileOptions>, ValidateScenesFileOptions>();
        services.AddOptionsWithValidateOnStart<ScenesFileOptions, ValidateScenesFileOptions>();
        
        // Register the post-configuration options that will be used to make specific transformations.
        services.AddSingleton<IPostConfigureOptions<ScenesFileOptions>>(serviceProvider =>
        {
            var environmentVariableProvider = serviceProvider.GetRequiredService<IEnvironmentVariableProvider>();
            var fileSystem = serviceProvider.GetRequiredService<IFileSystem>();
            
            // Applies only to the default, unnamed options instance.
            return new PostConfigureOptions<ScenesFileOptions>(Microsoft.Extensions.Options.Options.DefaultName, options =>
            {
                TryToExpandVariable(environmentVariableProvider, fileSystem, 
                    getter: () => options.ScenesPath, 
                    setter: value => options.ScenesPath = value);
            });
        });
    }
    
    private static void TryToExpandVariable(
        IEnvironmentVariableProvider environmentVariableProvider,
        IFileSystem fileSystem,
        Func<string> getter, 
        Action<string> setter)
    {
        var value = getter();
        if (!string.IsNullOrEmpty(value))
        {
            // With the default "%ApplicationDataPath%/scenes", the variable is expanded and '/'
            // becomes '\' on Windows; null or empty values are left unchanged.
            setter(environmentVariableProvider.ExpandEnvironmentVariables(value).Replace('/', fileSystem.Path.DirectorySeparatorChar));
        }
    }
}
