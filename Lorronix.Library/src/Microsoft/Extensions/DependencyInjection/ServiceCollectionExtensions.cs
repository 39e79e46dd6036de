/*
 * Extends IServiceCollection with registration methods for the library's caching, browser
 * launching, exception options, process handling, localization and health checks. Several options
 * types follow one pattern: bind a configuration section, register a validator, then call
 * AddOptionsWithValidateOnStart so invalid settings surface when the host starts. The localization
 * overloads form a chain: the short form supplies a singleton culture-based localizer, and the
 * middle form supplies the factory registrations. The final overload applies the configuration,
 * runs the caller's registration callback and adds IStringLocalizer with the requested lifetime.
 */
#pragma warning disable IDE0130 // Namespace does not match folder structure

using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Lorronix.Library.Browser;
using Lorronix.Library.Cache;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Errors;
using Lorronix.Library.HealthCheck;
using Lorronix.Library.Localization;
using Lorronix.Library.Processes;

namespace Microsoft.Extensions.DependencyInjection;

#pragma warning restore IDE0130 // Namespace does not match folder structure

public static class ServiceCollectionExtensions
{
	public static void AddCache(this IServiceCollection services, IConfiguration configuration)
	{
		// Configuration is registered before the service that consumes CacheOptions.
		AddCacheConfiguration(services, configuration);
		services.AddSingleton<ICacheService, CacheService>();
	}

	public static void AddBrowserLauncher(this IServiceCollection services)
	{
		services.AddSingleton<IBrowserLauncher, BrowserLauncher>();
	}

	internal static void AddCacheConfiguration(this IServiceCollection services, IConfiguration configuration)
	{
		// Binds the "Cache" section of the given configuration.
		services.Configure<CacheOptions>(configuration.GetSection("Cache"));
		// Environment variables in the path are expanded, e.g. the exported "%ApplicationDataPath%".
		services.AddOptions<CacheOptions>().PostConfigure<IEnvironmentVariableProvider>((options, environmentVariableProvider) =>
		{
			// An empty or missing path is left as it is rather than expanded.
			if (!string.IsNullOrEmpty(options.Path))
			{
				options.Path = environmentVariableProvider.ExpandEnvironmentVariables(options.Path);
			}
		});
		services.AddSingleton<IValidateOptions<CacheOptions>, ValidateCacheOptions>();
		services.AddOptionsWithValidateOnStart<CacheOptions, ValidateCacheOptions>();
	}

	/// <summary>
	/// ExceptionOptions binds to no configuration section; the empty Configure only registers the
	/// type so its validator runs at startup.
	/// </summary>
	public static void AddExceptionsConfiguration(this IServiceCollection services)
	{
		services.Configure<ExceptionOptions>(_ => { });
		services.AddSingleton<IValidateOptions<ExceptionOptions>, ValidateExceptionOptions>();
		services.AddOptionsWithValidateOnStart<ExceptionOptions, ValidateExceptionOptions>();
	}

	public static void AddProcessIntegration(this IServiceCollection services)
	{
		// Registered as a singleton, so one process map is shared for the application's whole
		// lifetime.
		services.AddSingleton<IProcessService, ProcessService>();
		services.AddSingleton<IProcessFactory, ProcessFactory>();
		// ProcessOptions is not bound to configuration, so CloseWait keeps its default of 5
		// seconds unless it is configured elsewhere.
		services.Configure<ProcessOptions>(_ => { });
	}

	public static void AddLorronixLocalization(this IServiceCollection services, IConfiguration configuration, Action addLocalizerFactory,
		Func<IServiceProvider, IStringLocalizer> implementationFactory, ServiceLifetime stringLocalizerServiceLifetime)
	{
		AddLorronixLocalizationConfiguration(services, configuration);
		// The callback runs between the options registration and the IStringLocalizer descriptor,
		// so it can add whatever localizer factories the implementation needs.
		addLocalizerFactory();
		services.Add(ServiceDescriptor.Describe(typeof(IStringLocalizer), serviceProvider => implementationFactory(serviceProvider),
			stringLocalizerServiceLifetime));
	}

	public static void AddLorronixLocalization(this IServiceCollection services, IConfiguration configuration)
	{
		// The singleton localizer reads CurrentUICulture once, at first resolution, and keeps that
		// culture afterwards.
		services.AddLorronixLocalization(configuration,
			serviceProvider => new StringLocalizer(serviceProvider.GetRequiredService<ICultureInfoProvider>().CurrentUICulture),
			ServiceLifetime.Singleton);
	}

	public static void AddLorronixLocalization(this IServiceCollection services, IConfiguration configuration,
		Func<IServiceProvider, IStringLocalizer> implementationFactory, ServiceLifetime stringLocalizerServiceLifetime)
	{
		services.AddLorronixLocalization(configuration, () =>
		{
			// One StringLocalizerFactory instance is registered and forwarded to both interfaces,
			// so they resolve to the same object.
			services.AddSingleton<StringLocalizerFactory>();
			services.AddSingleton<IStringLocalizerFactory>(provider => provider.GetRequiredService<StringLocalizerFactory>());
			services.AddSingleton<ILorronixStringLocalizerFactory>(provider => provider.GetRequiredService<StringLocalizerFactory>());
		}, implementationFactory, stringLocalizerServiceLifetime);
	}

	internal static void AddLorronixLocalizationConfiguration(this IServiceCollection services, IConfiguration configuration)
	{
		// Binds the "Configuration" section, not a section named after localization.
		services.Configure<StringLocalizerOptions>(configuration.GetSection("Configuration"));
		services.AddSingleton<IValidateOptions<StringLocalizerOptions>, ValidateStringLocalizerOptions>();
		services.AddOptionsWithValidateOnStart<StringLocalizerOptions, ValidateStringLocalizerOptions>();
	}

	public static void AddHealthCheckConfiguration(this IServiceCollection services, IConfiguration configuration)
	{
		services.Configure<HealthCheckOptions>(configuration.GetSection("HealthCheck"));
		services.AddSingleton<IValidateOptions<HealthCheckOptions>, ValidateHealthCheckOptions>();
		services.AddOptionsWithValidateOnStart<HealthCheckOptions, ValidateHealthCheckOptions>();
		// The evaluator is registered by its concrete type only, so consumers must request
		// DefaultServiceHealthEvaluator directly.
		services.AddSingleton<DefaultServiceHealthEvaluator>();
	}
}
