using FluentValidation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Application;
using Lorronix.Applications.Dialogs;
using Lorronix.Applications.Storage;
using Lorronix.Applications.Wpf.Application;
using Lorronix.Applications.Wpf.Dialogs.Dialogs;
using Lorronix.Applications.Wpf.Errors;
using Lorronix.Applications.Wpf.Identity;
using Lorronix.Applications.Wpf.Storage;
using Lorronix.Applications.Wpf.UserSettings;
using Lorronix.Applications.Wpf.Validation;
using Lorronix.Applications.Wpf.WebView;
using Lorronix.Library.Dialogs;
using Lorronix.Library.Errors;
using Lorronix.Library.File.UserSettings;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// The service collection extensions.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds application exit transient service.
    /// </summary>
    /// <param name="services">
    /// The services.
    /// </param>
    public static void AddApplicationExit(this IServiceCollection services)
    {
        // Registered as a singleton although the summary says transient, so every consumer shares
        // one exit service instance.
        services.AddSingleton<IApplicationExitService, ApplicationExitService>();
    }

    /// <summary>
    /// Adds <see cref="IApplicationDispatcherService"/> and its dependencies.
    /// </summary>
    /// <param name="services">
    /// The services.
    /// </param>
    public static void AddApplicationDispatcher(this IServiceCollection services)
    {
        services.AddSingleton<IApplicationDispatcherService, ApplicationDispatcherService>();
    }

    /// <summary>
    /// Adds application restart transient service.
    /// </summary>
    /// <param name="services">
    /// The services.
    /// </param>
    public static void AddApplicationRestart(this IServiceCollection services)
    {
        // Registered as a singleton although the summary says transient, so every consumer shares
        // one restart service instance.
        services.AddSingleton<IApplicationRestartService, ApplicationRestartService>();
    }

    /// <summary>
    /// Adds the dialogs.
    /// </summary>
    /// <param name="services">
    /// The services.
    /// </param>
    /// <param name="configureDialogServiceOptions">
    /// The action to configure the <see cref="DialogServiceOptions"/>.
    /// </param>
    public static void AddDialogs(this IServiceCollection services, Action<DialogServiceOptions> configureDialogServiceOptions)
    {
        services.AddSingleton<IBusyDialogService, BusyDialogService>();
        // Only records the configure callback; it runs when IOptions<DialogServiceOptions> is
        // first resolved, not here.
        services.Configure(configureDialogServiceOptions);
    }

    /// <summary>
    /// Adds <see cref="IExceptionService"/>.
    /// </summary>
    /// <param name="services">
    /// The services.
    /// </param>
    public static void AddExceptionService(this IServiceCollection services)
    {
        // TryAdd keeps any IExceptionService registered earlier, so a host can supply its own
        // before calling this.
        services.TryAddSingleton<IExceptionService, ExceptionService>();
    }

    /// <summary>
    /// Adds the encrypted user settings service as singleton.
    /// </summary>
    /// <param name="services">
    /// The services.
    /// </param>
    public static void AddEncryptedUserSettingsService(this IServiceCollection services)
    {
        services.AddSingleton<IEncryptedUserSettingsService, EncryptedUserSettingsService>();
    }

    /// <summary>
    /// Adds the identity menu configuration.
    /// </summary>
    /// <param name="services">
    /// The services.
    /// </param>
    /// <param name="configuration">
    /// The configuration.
    /// </param>
    public static void AddIdentityMenu(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.AddIdentityMenuConfiguration(configuration);
    }

    /// <summary>
    /// Adds <see cref="StorageService"/>.
    /// </summary>
    /// <param name="services">
    /// The services.
    /// </param>
    public static void AddStorage(this IServiceCollection services)
    {
        services.AddSingleton<IStorageService, StorageService>();
    }

    /// <summary>
    /// Adds the web view hosted service.
    /// </summary>
    /// <param name="services">
    /// The services
    /// </param>
    /// <param name="configuration">
    /// The configuration.
    /// </param>
    public static void AddWebView(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        // The concrete singleton is registered first so the hosted-service factory below resolves
        // this same instance rather than creating a second one.
        services.AddSingleton<WebViewHostedService>();
        // Lets the generic host start and stop the web view service while other code can still
        // inject WebViewHostedService directly.
        services.AddHostedService(serviceProvider => serviceProvider.GetRequiredService<WebViewHostedService>());
        // Binds the "Communication:Browser" section; a missing section leaves BrowserOptions at
        // its defaults rather than failing.
        services.Configure<BrowserOptions>(configuration.GetSection("Communication").GetSection("Browser"));
    }

    /// <summary>
    /// Adds application WPF view model validators.
    /// </summary>
    /// <param name="services">
    /// The services
    /// </param>
    public static void AddApplicationWpfViewModelValidators(this IServiceCollection services)
    {
        // Scans the whole assembly containing JoinSessionValidator, so any validator added to that
        // assembly is picked up without further registration.
        services.AddValidatorsFromAssemblyContaining<JoinSessionValidator>(ServiceLifetime.Transient);
    }

    private static void AddIdentityMenuConfiguration(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        // Binds the "Identity" configuration section to IdentityMenuOptions.
        services.Configure<IdentityMenuOptions>(configuration.GetSection("Identity"));
        services.AddSingleton<IValidateOptions<IdentityMenuOptions>, ValidateIdentityMenuOptions>();
        // Validation runs when the host starts, so invalid Identity settings stop start-up instead
        // of failing on first use of the options.
        services.AddOptionsWithValidateOnStart<IdentityMenuOptions, ValidateIdentityMenuOptions>();
    }
}
