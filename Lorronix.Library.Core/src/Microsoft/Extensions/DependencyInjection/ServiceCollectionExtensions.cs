using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Lorronix.Library.Core.Communication;
using Lorronix.Library.Core.Environments;
using Lorronix.Library.Core.Localization;
using Lorronix.Library.Core.Progress;
using Lorronix.Library.Core.Proxy;
using Lorronix.Library.Core.Utilities;
using Environment = Lorronix.Library.Core.Environments.Environment;

// ReSharper disable once CheckNamespace
namespace Microsoft.Extensions.DependencyInjection;

/// <summary>Provides extension methods for registering application services in the dependency injection container.</summary>
public static class ServiceCollectionExtensions
{
    /// <summary>Registers the <see cref="ApplicationLocaleOptions" /> configuration and validation.</summary>
    /// <param name="services">The <see cref="IServiceCollection" /> to add services to.</param>
    /// <param name="configuration">The <see cref="IConfiguration" /> instance to bind the options from.</param>
    public static void AddApplicationLocaleOptions(this IServiceCollection services, IConfiguration configuration)
    {
        // Binding, validator registration and validate-on-start belong together, so invalid locale
        // settings fail at host start instead of at first use.
        services
            .Configure<ApplicationLocaleOptions>(configuration.GetSection("Configuration"))
            .AddSingleton<IValidateOptions<ApplicationLocaleOptions>, ValidateApplicationLocaleOptions>()
            .AddOptionsWithValidateOnStart<ApplicationLocaleOptions, ValidateApplicationLocaleOptions>();
    }

    /// <summary>Registers the <see cref="CommunicationConfiguration" /> configuration and validation.</summary>
    /// <param name="services">The <see cref="IServiceCollection" /> to add services to.</param>
    /// <param name="configuration">The <see cref="IConfiguration" /> instance to bind the options from.</param>
    public static void AddCommunicationConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // Same pattern as the locale options: a bad "Communication" section stops startup rather
        // than surfacing when the first request is made.
        services
            .Configure<CommunicationConfiguration>(configuration.GetSection("Communication"))
            .AddSingleton<IValidateOptions<CommunicationConfiguration>, ValidateCommunicationConfiguration>()
            .AddOptionsWithValidateOnStart<CommunicationConfiguration, ValidateCommunicationConfiguration>();
    }

    /// <summary>Registers an <see cref="Environment" /> instance. This service is required by many other parts of the application.</summary>
    /// <param name="services">The <see cref="IServiceCollection" /> to add services to.</param>
    /// <param name="machineName">Name of the machine the environment instance was created on.</param>
    /// <param name="basePath">Base path of the file system, e.g. "/" on UNIX.</param>
    public static void AddEnvironment(this IServiceCollection services, string machineName, string basePath)
    {
        var environment = new Environment(machineName, basePath);
        services.AddEnvironment(environment);
    }

    /// <summary>Registers an <see cref="Environment" /> instance. This service is required by many other parts of the application.</summary>
    /// <param name="services">The <see cref="IServiceCollection" /> to add services to.</param>
    /// <param name="environment">The concrete <see cref="Environment" /> to register.</param>
    public static void AddEnvironment(this IServiceCollection services, Environment environment)
    {
        // The concrete instance is the single source; the interface resolves through it, so both
        // registrations yield the same object instead of two singletons.
        services.AddSingleton(environment);
        services.AddSingleton<IEnvironment>(serviceProvider => serviceProvider.GetRequiredService<Environment>());
    }

    /// <summary>Registers an <see cref="ICultureInfoProvider" />.</summary>
    /// <param name="services">The <see cref="IServiceCollection" /> to add services to.</param>
    public static void AddCultureInfoProvider(this IServiceCollection services)
    {
        // TryAdd keeps any provider registered earlier, so callers may substitute their own before
        // calling this.
        services.TryAddSingleton<ICultureInfoProvider, CultureInfoProvider>();
    }

    /// <summary>Registers an <see cref="IProgressFactory" />.</summary>
    /// <param name="services">The <see cref="IServiceCollection" /> to add services to.</param>
    public static void AddProgressFactory(this IServiceCollection services)
    {
        // Plain AddSingleton, unlike its neighbours: calling it twice adds a second registration,
        // and the last one wins on resolve.
        services.AddSingleton<IProgressFactory, ProgressFactory>();
    }

    /// <summary>Registers an <see cref="IVersionProvider" /> instance.</summary>
    /// <param name="services">The <see cref="IServiceCollection" /> to add services to.</param>
    public static void AddVersionProvider(this IServiceCollection services)
    {
        services.TryAddSingleton<IVersionProvider, VersionProvider>();
    }

    /// <summary>Registers an <see cref="IWebProxyService" /> instance.</summary>
    /// <param name="services">The <see cref="IServiceCollection" /> to add services to.</param>
    public static void AddWebProxyService(this IServiceCollection services)
    {
        services.TryAddSingleton<IWebProxyService, WebProxyService>();
    }
}
