/*
 * Registers the application's services, options and HTTP clients in the dependency injection
 * container through extension methods on IServiceCollection. Most configuration methods follow one
 * pattern: bind an options type to a configuration section, register its validator, and request
 * validation at host start, so bad settings stop startup instead of failing on first use. Several
 * concrete classes are registered once as singletons and then exposed under more than one
 * interface through factory lambdas, so every consumer and hosted service shares that one
 * instance. Named HTTP clients get default headers and a primary handler configured under the same
 * name string. A client-defaults hook adds the standard resilience handler to every client, and
 * the health check client strips it again.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.SignatureVerifiers;
using Rssdp;
using System.Net.Http.Headers;
using Lorronix.Applications;
using Lorronix.Applications.Application;
using Lorronix.Applications.ApplicationSupport;
using Lorronix.Applications.Brand;
using Lorronix.Applications.Cache;
using Lorronix.Applications.Changelog;
using Lorronix.Applications.Configuration;
using Lorronix.Applications.Content;
using Lorronix.Applications.Content.Cache;
using Lorronix.Applications.Content.Jobs;
using Lorronix.Applications.Content.Nextcloud;
using Lorronix.Applications.Content.Provider;
using Lorronix.Applications.DeepLinking;
using Lorronix.Applications.Discovery;
using Lorronix.Applications.HealthCheck;
using Lorronix.Applications.Images;
using Lorronix.Applications.Identity;
using Lorronix.Applications.Jobs;
using Lorronix.Applications.Localization;
using Lorronix.Applications.Provider;
using Lorronix.Applications.Provider.Modes;
using Lorronix.Applications.Storage;
using Lorronix.Applications.Updates;
using Lorronix.Library.Core;
using Lorronix.Library.Core.Extensions;
using Lorronix.Library.Core.Localization;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.File.Files;
using Lorronix.Library.Localization;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Being in the Microsoft.Extensions.DependencyInjection namespace makes these extension methods
/// visible wherever that namespace is already imported for IServiceCollection.
/// </summary>
public static class ServiceCollectionExtensions
{
    public static void AddApplicationBrand(this IServiceCollection services)
    {
        services.AddSingleton<IApplicationBrandProvider, ApplicationBrandProvider>();
    }

    public static void AddApplicationFilesConfiguration(this IServiceCollection services)
    {
        // The namespace is written out so the library's FileOptions type is the one configured.
        // The setting is a delegate, not a string: IVersionProvider is resolved from the provider
        // passed in each time the delegate runs, so it needs no version at registration time.
        services.Configure<Lorronix.Library.File.Files.FileOptions>(value => value.ApplicationVersionProvider = serviceProvider => serviceProvider.GetRequiredService<IVersionProvider>().GetMajorBaseShortVersionString());
    }

    public static void AddApplicationProcessor(this IServiceCollection services)
    {
        services.AddSingleton<IApplicationProcessor, ApplicationProcessor>();
    }

    public static void AddApplicationSupportChecker(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton<IApplicationSupportChecker, ApplicationSupportChecker>();
        // Binds from the "Applications" section; the validator below then checks the bound values.
        services.Configure<ApplicationSupportOptions>(configuration.GetSection("Applications"));
        services.AddSingleton<IValidateOptions<ApplicationSupportOptions>, ValidateApplicationSupportOptions>();
        // Validation runs when the host starts, after all Configure and PostConfigure steps, and a
        // failed check throws there rather than at first use of the options.
        services.AddOptionsWithValidateOnStart<ApplicationSupportOptions, ValidateApplicationSupportOptions>();
    }

    public static void AddApplicationUpdater(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton<IAppCastDataDownloader, LorronixSparkleAppCastDataDownloader>();
        services.AddSingleton<ILogger, LorronixSparkleLogger>();
        // Built by a factory because the checker takes constructor values from options. The
        // options are read once, at first resolve, and the singleton keeps that security mode and
        // key for the rest of the process.
        services.AddSingleton<ISignatureVerifier>(serviceProvider =>
        {
            var sparkleOptions = serviceProvider.GetRequiredService<IOptions<LorronixSparkleOptions>>().Value;
            var publicKeyFile = sparkleOptions.PublicKey;
            return new Ed25519Checker(sparkleOptions.SecurityMode, publicKeyFile);
        });
        // Constructed by hand from the HTTP client factory and the ILogger registered above, which
        // is LorronixSparkleLogger, so both of its dependencies come from this container.
        services.AddSingleton<IUpdateDownloader>(serviceProvider =>
            new LorronixSparkleUpdateDownloader(serviceProvider.GetRequiredService<IHttpClientFactory>(), serviceProvider.GetRequiredService<ILogger>())
        );
        services.Configure<LorronixSparkleOptions>(configuration.GetSection("Sparkle"));
        services.AddSingleton<IValidateOptions<LorronixSparkleOptions>, ValidateLorronixSparkleOptions>();
        services.AddOptionsWithValidateOnStart<LorronixSparkleOptions, ValidateLorronixSparkleOptions>();
        // Configure actions run in registration order, so this runs after the "Sparkle" section
        // bind above and sets SecurityMode to OnlyVerifySoftwareDownloads whatever the
        // configuration says.
        services.Configure<LorronixSparkleOptions>(options => { options.SecurityMode = SecurityMode.OnlyVerifySoftwareDownloads; });
        // Post-configure actions run after every Configure action and before validation, so the
        // validator sees the expanded downloads path.
        services.AddSingleton<IPostConfigureOptions<LorronixSparkleOptions>>(serviceProvider =>
        {
            var environmentVariableProvider = serviceProvider.GetRequiredService<IEnvironmentVariableProvider>();
            // Targets only the default (unnamed) options instance; named LorronixSparkleOptions
            // instances are left as bound.
            return new PostConfigureOptions<LorronixSparkleOptions>(Microsoft.Extensions.Options.Options.DefaultName, options =>
            {
                // A null or empty path is left alone so it reaches validation unchanged rather
                // than being passed to the expander.
                if (!string.IsNullOrEmpty(options.DownloadsPath))
                {
                    options.DownloadsPath = environmentVariableProvider.ExpandEnvironmentVariables(options.DownloadsPath);
                }
            });
        });
        services.AddSingleton<IApplicationUpdater, ApplicationUpdater>();
        // The client name is repeated as a string in the handler configuration below; the two must
        // match so the per-client handler settings are looked up under this client.
        services.AddHttpClient("ApplicationUpdaterHttpClient")
            .ConfigureHttpClient((serviceProvider, httpClient) =>
            {
                httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
            })
            .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
            {
                messageHandler.AddDefaultHttpMessageHandlerConfiguration("ApplicationUpdaterHttpClient", serviceProvider);
            });
    }

    public static void AddApplicationBrandConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<ApplicationBrandOptions>(configuration.GetSection("Brand"));
        services.AddSingleton<IValidateOptions<ApplicationBrandOptions>, ValidateApplicationBrandOptions>();
        services.AddOptionsWithValidateOnStart<ApplicationBrandOptions, ValidateApplicationBrandOptions>();
    }

    public static void AddApplicationUpdatesConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // Same bind, validator and start-time validation pattern as the other options, here for
        // the "Updates" section.
        services.Configure<ApplicationUpdatesConfiguration>(configuration.GetSection("Updates"));
        services.AddSingleton<IValidateOptions<ApplicationUpdatesConfiguration>, ValidateApplicationUpdatesConfiguration>();
        services.AddOptionsWithValidateOnStart<ApplicationUpdatesConfiguration, ValidateApplicationUpdatesConfiguration>();
    }

    public static void AddApplicationUserConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // Bound without a validator, so missing or invalid values in
        // "ApplicationsUserConfiguration" are not rejected at startup.
        services.Configure<ApplicationUserOptions>(configuration.GetSection("ApplicationsUserConfiguration"));
    }

    /// <summary>
    /// T is the IConfigurationService implementation to use; the options it depends on are set up
    /// first.
    /// </summary>
    public static void AddConfigurationService<T>(this IServiceCollection services, IConfiguration configuration)
        where T : class, IConfigurationService
    {
        AddConfigurationServiceOptions(services, configuration);
        // TryAddSingleton keeps the first registration: calling this again with a different T does
        // not replace an IConfigurationService that is already registered, while the options setup
        // above still runs on every call.
        services.TryAddSingleton<IConfigurationService, T>();
    }

    /// <summary>
    /// Internal, so code outside this assembly reaches these options only through
    /// AddConfigurationService.
    /// </summary>
    internal static void AddConfigurationServiceOptions(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<ConfigurationOptions>(configuration.GetSection("Configuration"));
        services.AddSingleton<IValidateOptions<ConfigurationOptions>, ValidateConfigurationOptions>();
        services.AddOptionsWithValidateOnStart<ConfigurationOptions, ValidateConfigurationOptions>();
    }

    public static void AddContentAccountValidator(this IServiceCollection services)
    {
        services.AddSingleton<INextcloudAccountValidator, NextcloudAccountValidator>();
    }

    public static void AddNextcloudApplicationsProviderBackend(this IServiceCollection services, IConfiguration configuration)
    {
        // The colon path binds the "Nextcloud" subsection nested inside the "Content" section.
        services.Configure<NextcloudApplicationsProviderBackendOptions>(configuration.GetSection("Content:Nextcloud"));
        services.AddSingleton<IValidateOptions<NextcloudApplicationsProviderBackendOptions>, ValidateNextcloudApplicationsProviderBackendOptions>();
        services.AddOptionsWithValidateOnStart<NextcloudApplicationsProviderBackendOptions, ValidateNextcloudApplicationsProviderBackendOptions>();
        // The backend interface comes from another namespace, so it is written out in full.
        services.AddSingleton<Lorronix.Content.Applications.Services.IApplicationsProviderBackend, NextcloudApplicationsProviderBackend>();
        services.AddSingleton<INextcloudApplicationsProvider, NextcloudApplicationsProvider>();
    }

    public static void AddApplicationsDownloader(this IServiceCollection services)
    {
        services.AddSingleton<IApplicationsDownloaderService, ApplicationsDownloaderService>();
        services.AddSingleton<INextcloudApplicationDownloadService, NextcloudApplicationDownloadService>();
        services.AddSingleton<IPlayerApplicationDownloaderService, PlayerApplicationDownloaderService>();
    }

    public static void AddDeepLinking(this IServiceCollection services)
    {
        services.AddSingleton<IDeepLinkingService, DeepLinkingService>();
    }

    public static void AddDeepLinkingConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<DeepLinkingOptions>(configuration.GetSection("DeepLinking"));
        services.AddSingleton<IValidateOptions<DeepLinkingOptions>, ValidateDeepLinkingOptions>();
        services.AddOptionsWithValidateOnStart<DeepLinkingOptions, ValidateDeepLinkingOptions>();
    }

    public static void AddDeviceLocator(this IServiceCollection services)
    {
        services.AddSingleton<IDeviceLocator, DeviceLocator>();
        services.AddSingleton<ISsdpDeviceLocatorFactory, SsdpDeviceLocatorFactory>();
        // Named client for device discovery, given the same default headers and handler setup as
        // the updater client.
        services.AddHttpClient("DeviceLocatorHttpClient")
            .ConfigureHttpClient((serviceProvider, httpClient) =>
            {
                httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
            })
            .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
            {
                messageHandler.AddDefaultHttpMessageHandlerConfiguration("DeviceLocatorHttpClient", serviceProvider);
            });
    }

    public static void AddDevicePublisher(this IServiceCollection services)
    {
        services.AddSingleton<IDevicePublisher, DevicePublisher>();
        services.AddSingleton<ISsdpDevicePublisherFactory, SsdpDevicePublisherFactory>();
    }

    public static void AddDeviceServices(this IServiceCollection services)
    {
        services.AddSingleton<IDeviceIpAddressService, DeviceIpAddressService>();
        services.AddSingleton<IDeviceTypeNamespaceProvider, DeviceTypeNamespaceProvider>();
    }

    public static void AddIdentityAccountValidator(this IServiceCollection services)
    {
        services.AddSingleton<IIdentityAccountValidator, IdentityAccountValidator>();
    }

    public static void AddIdentityTokenStorage(this IServiceCollection services)
    {
        services.AddSingleton<IIdentityTokenStorage, IdentityTokenStorage>();
    }

    public static void AddStorageConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<StorageOptions>(configuration.GetSection("Storage"));
        services.AddSingleton<IValidateOptions<StorageOptions>, ValidateStorageOptions>();
        services.AddOptionsWithValidateOnStart<StorageOptions, ValidateStorageOptions>();
    }

    public static void AddLorronixHttpResilientClients(this IServiceCollection services)
    {
        // Applies to every client created through the HTTP client factory, including the named
        // ones registered in this class, adding the standard retry, circuit-breaker and timeout
        // pipeline unless a client removes it.
        services.ConfigureHttpClientDefaults(builder =>
        {
            builder.AddStandardResilienceHandler();
        });
    }

    public static void AddApplicationHistory(this IServiceCollection services)
    {
        services.AddSingleton<IApplicationHistoryService, ApplicationHistoryService>();
    }

    public static void AddNetworkingHealthCheckService(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<NetworkingHealthCheckOptions>(configuration.GetSection("HealthCheck"));
        services.AddSingleton<IValidateOptions<NetworkingHealthCheckOptions>, ValidateNetworkingHealthCheckOptions>();
        services.AddOptionsWithValidateOnStart<NetworkingHealthCheckOptions, ValidateNetworkingHealthCheckOptions>();
        // The service is registered as its concrete type first so the interface and hosted-service
        // registrations below can forward to that same instance.
        services.AddSingleton<NetworkingHealthCheckInitializer>();
        services.AddSingleton<NetworkingPingSender>();
        services.AddSingleton<NetworkingHealthCheckService>();
        services.AddSingleton<INetworkingServiceHealthProvider>(provider => provider.GetRequiredService<NetworkingHealthCheckService>());
        // Forwarding through the factory makes the host start and stop the same instance that
        // INetworkingServiceHealthProvider hands out; a type-based hosted service registration
        // would create a separate one.
        services.AddHostedService(provider => provider.GetRequiredService<NetworkingHealthCheckService>());
        services.AddHealthCheckHttpClient("NetworkingHealthCheckHttpClient");
    }

    /// <summary>
    /// Shared setup for health check clients: default headers and handler configuration as
    /// elsewhere, then logging and every resilience handler, including the default one added by
    /// AddLorronixHttpResilientClients, are removed from this client.
    /// </summary>
    private static void AddHealthCheckHttpClient(this IServiceCollection services, string name)
    {
        services.AddHttpClient(name)
        .ConfigureHttpClient((serviceProvider, httpClient) =>
        {
            httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
        })
        .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
        {
            messageHandler.AddDefaultHttpMessageHandlerConfiguration(name, serviceProvider);
        })
        .RemoveAllLoggers()
        .RemoveAllResilienceHandlers();
    }

    public static void AddCommonApplicationProviders(this IServiceCollection services)
    {
        // Registered as concrete types only, so consumers must ask for these classes directly
        // rather than for an interface.
        services.AddSingleton<ApplicationDataMapper>();
        services.AddSingleton<LocalApplicationProvider>();
        services.AddSingleton<CloudApplicationProvider>();
        services.AddSingleton<IApplicationThumbnailService, ApplicationThumbnailService>();
    }

    public static void AddApplicationCache(this IServiceCollection services)
    {
        services.AddSingleton<ApplicationCacheDataMapper>();
        // One ApplicationCacheService instance serves as the general, application and thumbnail
        // cache through the three forwarding registrations below.
        services.AddSingleton<ApplicationCacheService>();
        services.AddSingleton<ICacheService>(provider => provider.GetRequiredService<ApplicationCacheService>());
        services.AddSingleton<IApplicationCacheService>(provider => provider.GetRequiredService<ApplicationCacheService>());
        services.AddSingleton<IThumbnailCacheService>(provider => provider.GetRequiredService<ApplicationCacheService>());
    }

    public static void AddLocalization(this IServiceCollection services, IConfiguration configuration)
    {
        // The factory is a single instance shared by the standard IStringLocalizerFactory and the
        // two application-specific factory interfaces that forward to it.
        services.AddSingleton<ApplicationStringLocalizerFactory>();
        services.AddSingleton<IStringLocalizerFactory>(provider => provider.GetRequiredService<ApplicationStringLocalizerFactory>());
        services.AddSingleton<ILorronixStringLocalizerFactory>(provider => provider.GetRequiredService<ApplicationStringLocalizerFactory>());
        services.AddSingleton<IApplicationStringLocalizerFactory>(provider => provider.GetRequiredService<ApplicationStringLocalizerFactory>());
        // The default IStringLocalizer is created once, at first resolve, from the factory and the
        // available locales in ApplicationLocaleOptions; later changes to those options do not
        // rebuild it.
        services.AddSingleton<IStringLocalizer>(serviceProvider =>
        {
            var factory = serviceProvider.GetRequiredService<IApplicationStringLocalizerFactory>();
            var localeOptions = serviceProvider.GetRequiredService<IOptions<ApplicationLocaleOptions>>();
            return factory.Create(localeOptions.Value.AvailableLocales);
        });
        // Binds from the same "Configuration" section as ConfigurationOptions; each options type
        // takes only the keys that match its own properties.
        services.Configure<StringLocalizerOptions>(configuration.GetSection("Configuration"));
        services.AddSingleton<ILocalizationService, LocalizationService>();
    }

    public static void AddLoadableImageServices(this IServiceCollection services)
    {
        services.AddSingleton<ILoadableImageFactory, LoadableImageFactory>();
        services.AddSingleton<ILoadableImageRegistry, LoadableImageRegistry>();
    }

    public static void ConfigureChangelogServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton<IChangelogContentProvider, ChangelogContentProvider>();
        // Both changelog option types bind to the same "Changelog" section, each picking up the
        // keys that match its own properties.
        services.Configure<ChangelogOptions>(configuration.GetSection("Changelog"));
        services.Configure<ChangelogUserOptions>(configuration.GetSection("Changelog"));
    }

    public static void AddJobs(this IServiceCollection services)
    {
        services.AddSingleton<RunningJobProvider>();
        // Forwards to the concrete singleton so code that reads running jobs through the interface
        // shares the one RunningJobProvider instance.
        services.AddSingleton<IRunningJobProvider>(serviceProvider => serviceProvider.GetRequiredService<RunningJobProvider>());
        // The host starts this service with the application and stops it on shutdown.
        services.AddHostedService<JobsHostedService>();
    }

    public static void AddJobQueueConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // Bound from "Jobs" without a validator, so invalid queue settings are not rejected at
        // startup.
        services.Configure<JobQueueOptions>(configuration.GetSection("Jobs"));
    }

    public static void AddApplicationsDownloaderJobs(this IServiceCollection services)
    {
        services.AddSingleton<IApplicationDownloadJobFactory, ApplicationDownloadJobFactory>();
    }
}
