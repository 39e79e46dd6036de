using System.Globalization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Application;
using Lorronix.Applications.Cache;
using Lorronix.Applications.Content.Provider;
using Lorronix.Applications.DeepLinking;
using Lorronix.Applications.Provider;
using Lorronix.Applications.Provider.Modes;
using Lorronix.Applications.State;
using Lorronix.Applications.Unity;
using Lorronix.Communication.Protocols.SignalR;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.File.UserSettings;
using Lorronix.Library.Services.Scenes.NativeAssemblies;
using Lorronix.Library.Sessions.Services;
using Lorronix.Player.Library.Applications;
using Lorronix.Player.Library.Authentication;
using Lorronix.Player.Library.Bootstrap;
using Lorronix.Player.Library.CommandLine;
using Lorronix.Player.Library.Configuration;
using Lorronix.Player.Library.Scenes;
using Lorronix.Player.Library.Sessions;
using Lorronix.Player.Library.State;

namespace Microsoft.Extensions.DependencyInjection;

public static partial class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds player library services to the service collection
    /// </summary>
    /// <param name="services">The service collection to add services to</param>
    public static void AddPlayerLibraryServices(this IServiceCollection services)
    {
        // Hosted services start in registration order and stop in reverse, so PlayerHostedService
        // starts before ApplicationDisposerHostedService and stops after it.
        services.AddHostedService<PlayerHostedService>();
        services.AddHostedService<ApplicationDisposerHostedService>();

        services
            .AddSingleton<IApplicationUpdateService, PlayerApplicationUpdateService>();

        services
            .AddSingleton<IAuthService, DefaultAuthService>();
        services
            .AddSingleton<IPlayService, DefaultPlayService>()
            .AddSingleton<ISessionFinishHandler, PlayerSessionFinishHandler>()
            .AddSingleton<IScenesNativeAssembliesResolver, ScenesNativeAssembliesResolver>()
            .AddSingleton<IUnityArgumentsBuilder, PlayerUnityArgumentsBuilder>();

        services.AddPlayerApplicationProviders();
        services.AddSingleton<IPlayerStateProvider, PlayerStateProvider>();
        // HubClientOptions is never bound from configuration; it is always derived from
        // CommunicationOptions.
        services.AddHubClientOptions();
    }

    private static void AddPlayerApplicationProviders(this IServiceCollection services)
    {
        services.AddSingleton<IApplicationProvider>(serviceProvider => ActivatorUtilities.CreateInstance<PlayerApplicationProvider>(serviceProvider,
            serviceProvider.GetRequiredService<LocalApplicationProvider>(), serviceProvider.GetRequiredService<CloudApplicationProvider>()));
    }

    private static void AddHubClientOptions(this IServiceCollection services)
    {
        // The factory runs once for the singleton, so later changes to CommunicationOptions are
        // not reflected in HubClientOptions.
        services.AddSingleton<IOptions<HubClientOptions>>(serviceProvider =>
        {
            var communicationOptions = serviceProvider.GetRequiredService<IOptions<CommunicationOptions>>();
            // ReconnectDelays are configured as seconds, e.g. [0, 2, 10] becomes 0 s, 2 s, 10 s;
            // null stays null.
            var hubClientOptions = new HubClientOptions
            {
                KeepAliveInterval = communicationOptions.Value.KeepAliveInterval,
                ConnectionTimeout = communicationOptions.Value.ConnectionTimeout,
                ServerTimeout = communicationOptions.Value.ServerTimeout,
                Transports = communicationOptions.Value.Transports,
                AutomaticReconnect = communicationOptions.Value.AutomaticReconnect,
                ReconnectDelays = communicationOptions.Value.ReconnectDelays?
                    .Select(d => TimeSpan.FromSeconds(d))
                    .ToArray()
            };
            return Microsoft.Extensions.Options.Options.Create(hubClientOptions);
        });
    }

    /// <summary>
    /// Adds player configuration to the dependency injection container.
    /// </summary>
    /// <param name="services">The service collection to which the configuration is added.</param>
    /// <param name="configuration">The configuration instance to bind the <see cref="PlayerOptions"/> to.</param>
    public static void AddPlayerConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // PlayerOptions and PlayerUserOptions both bind the same "Configuration" section.
        services
             .Configure<PlayerOptions>(configuration.GetSection("Configuration"));

        // ValidateOnStart makes host startup fail on invalid PlayerOptions instead of failing at
        // the first read.
        services
            .AddSingleton<IValidateOptions<PlayerOptions>, ValidatePlayerOptions>()
            .AddOptionsWithValidateOnStart<PlayerOptions, ValidatePlayerOptions>();

        // BaseApplicationOptions resolves to the same PlayerOptions instance, so consumers see the
        // validated and post-configured values.
        services.AddSingleton<IOptions<BaseApplicationOptions>>(serviceProvider =>
            serviceProvider.GetRequiredService<IOptions<PlayerOptions>>());

        // Add post configuration to expand:
        // - Environment variables (%VARIABLE% syntax)
        // - Version placeholder ({0} syntax) in the application data path
        services.AddSingleton<IPostConfigureOptions<PlayerOptions>>(serviceProvider =>
        {
            // These services are resolved when the post-configure step is built, so they must be
            // registered before PlayerOptions is first read.
            var environmentVariableProvider = serviceProvider.GetRequiredService<IEnvironmentVariableProvider>();
            var fileSystem = serviceProvider.GetRequiredService<System.IO.Abstractions.IFileSystem>();
            var versionProvider = serviceProvider.GetRequiredService<IVersionProvider>();

            // This applies only to the default named options instance.
            return new PostConfigureOptions<PlayerOptions>(Microsoft.Extensions.Options.Options.DefaultName, options =>
            {
                // Expand environment variables in all path properties
                options.UserDataPath = environmentVariableProvider
                    .ExpandEnvironmentVariables(options.UserDataPath).Replace('/', fileSystem.Path.DirectorySeparatorChar);

                // The version is formatted in before environment variables are expanded, so braces
                // inside variable values are not taken as format items. A literal brace in the
                // configured path makes string.Format throw. For example, "%APPDATA%/Player/{0}"
                // with version "3.2" becomes "%APPDATA%/Player/3.2" and is then expanded.
                options.ApplicationDataPath = string.Format(
                    CultureInfo.InvariantCulture,
                    options.ApplicationDataPath,
                    versionProvider.GetMajorBaseShortVersionString());
                // Forward slashes are used in configuration and are converted to the platform
                // separator after expansion.
                options.ApplicationDataPath = environmentVariableProvider
                    .ExpandEnvironmentVariables(options.ApplicationDataPath).Replace('/', fileSystem.Path.DirectorySeparatorChar);

                // LogsPath gets no version placeholder, only expansion and separator conversion.
                options.LogsPath = environmentVariableProvider
                    .ExpandEnvironmentVariables(options.LogsPath).Replace('/', fileSystem.Path.DirectorySeparatorChar);
            });
        });
    }

    /// <summary>
    /// Configures and binds the player communication options from the provided configuration.
    /// </summary>
    /// <param name="services">The service collection to which the configuration should be added.</param>
    /// <param name="configuration">The configuration instance containing the communication options.</param>
    public static void AddPlayerCommunicationConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // ValidateOnStart also applies here, so invalid communication settings stop the host
        // before the hub client options are built.
        services
            .Configure<CommunicationOptions>(configuration.GetSection("Communication"));

        services
            .AddSingleton<IValidateOptions<CommunicationOptions>, ValidateCommunicationOptions>()
            .AddOptionsWithValidateOnStart<CommunicationOptions, ValidateCommunicationOptions>();
    }

    /// <summary>
    /// Configures user settings by binding the configuration section from the provided configuration.
    /// </summary>
    /// <param name="services">The service collection to which the configuration should be added.</param>
    /// <param name="configuration">The configuration instance containing the user settings.</param>
    public static void AddUserConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // This is the same section as PlayerOptions, so user settings written under
        // "Configuration" override those values.
        services
            .Configure<PlayerUserOptions>(configuration.GetSection("Configuration"));

        services
            .AddSingleton<IValidateOptions<PlayerUserOptions>, ValidatePlayerUserOptions>()
            .AddOptionsWithValidateOnStart<PlayerUserOptions, ValidatePlayerUserOptions>();
    }

    /// <summary>
    /// Adds about configuration to the dependency injection container.
    /// </summary>
    /// <param name="services">The service collection to which the configuration is added.</param>
    /// <param name="configuration">The configuration instance to bind the <see cref="AboutOptions"/> to.</param>
    public static void AddAboutConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        services
            .Configure<AboutOptions>(configuration.GetSection("About"));

        // There is no ValidateOnStart here, so AboutOptions is validated only when Value is first
        // read.
        services
            .AddSingleton<IValidateOptions<AboutOptions>, ValidateAboutOptions>();
    }

    public static void AddUnrealSessionIndexDataProcessor(this IServiceCollection services)
    {
        services
            .AddSingleton<ISessionIndexDataProcessor, CloudUnrealSessionIndexDataProcessor>();
    }
}
