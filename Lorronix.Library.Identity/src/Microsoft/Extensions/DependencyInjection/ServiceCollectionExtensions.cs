/*
 * Registers the identity services in a dependency injection container: option classes bound and
 * validated from one configuration section, named and typed HTTP clients, a discovery cache, token
 * clients and claims-principal services. AddIdentity calls the other registrations in turn.
 * Several of them resolve their dependencies inside factory lambdas, so what matters is that every
 * needed piece is registered before resolution. Discovery cache settings take their Url from
 * IdentityOptions after binding, and the HTTP clients take their base address from those options.
 */
using Duende.IdentityModel.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Lorronix.Library.Identity;
using Lorronix.Library.Identity.Identity;
using Lorronix.Library.Identity.Keycloak;
using Lorronix.Library.Core.Extensions;

// ReSharper disable once CheckNamespace
namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// <see cref="IServiceCollection"/> extension class for this project.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Every options class below binds this same section, so a key such as RealmEndpoint or
    /// RequireHttps feeds each class that declares it.
    /// </summary>
    private const string IdentitySectionName = "Identity";

    /// <summary>
    /// Adds identity services to the application.
    /// </summary>
    /// <param name="services">The service collection to add services to.</param>
    /// <param name="configuration">The configuration for <see cref="IdentityOptions"/>.</param>
    public static void AddIdentity(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddIdentityConfiguration(configuration);
        services.AddClaimsPrincipalProvider();
        services.AddIdentityContext();
        services.AddIdentityService();
        services.AddSingleton<IRefreshAccessTokenService, RefreshAccessTokenService>();
        // TryAdd keeps any TimeProvider that was registered earlier, so a caller can supply its
        // own clock before calling this.
        services.TryAddSingleton(TimeProvider.System);
        services.AddIdentityClient(configuration);
        services.AddIdentityBrowserClient(configuration);
        services.AddKeycloakClient(configuration);
        services.AddDiscoveryCache(configuration);
    }

    /// <summary>
    /// Adds discovery cache services to the application.
    /// </summary>
    /// <param name="services">The service collection to add services to.</param>
    /// <param name="configuration">The configuration for <see cref="DiscoveryCacheOptions"/>.</param>
    public static void AddDiscoveryCache(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddDiscoveryCacheConfiguration(configuration);

        // Post-configure actions run after every Configure binding and before validation, so the
        // Url from IdentityOptions replaces the bound one, and the Required check sees the
        // replaced value.
        services.AddSingleton<IPostConfigureOptions<DiscoveryCacheOptions>>(serviceProvider =>
        {
            // GetService is used rather than GetRequiredService: if identity options can't be
            // resolved, or their Url is null, the bound Url stays unchanged.
            var identityOptions = serviceProvider.GetService<IOptions<IdentityOptions>>()?.Value;

            return new PostConfigureOptions<DiscoveryCacheOptions>(Options.Options.DefaultName, options =>
            {
                if (identityOptions?.Url is not null)
                {
                    options.Url = identityOptions.Url;
                }
            });
        });

        services.AddDiscoveryCacheClient();
        // With no configuration argument this calls the parameterless overload, which registers
        // the IDiscoveryCache itself.
        services.AddDiscoveryCache();
    }

    internal static void AddDiscoveryCache(this IServiceCollection services)
    {
        services.AddSingleton<IDiscoveryCache>(serviceProvider =>
        {
            var httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();

            var discoveryCacheOptions = serviceProvider.GetRequiredService<IOptions<DiscoveryCacheOptions>>().Value;

            var discoveryCacheAddress = new Uri(discoveryCacheOptions.Url, discoveryCacheOptions.RealmEndpoint);

            var discoveryPolicy = new DiscoveryPolicy();

            // When set, the policy's checks on the discovery document are based on this authority
            // instead of the address derived above; otherwise the policy keeps its default.
            if (discoveryCacheOptions.DiscoveryAuthorityUrl != null)
                discoveryPolicy.Authority = discoveryCacheOptions.DiscoveryAuthorityUrl.OriginalString;

            discoveryPolicy.RequireHttps = discoveryCacheOptions.RequireHttps;

            // The cache gets a client factory rather than a client, so it takes clients from
            // IHttpClientFactory as it needs them and the singleton holds no HttpClient of its
            // own.
            return new DiscoveryCache(discoveryCacheAddress.OriginalString,
                () => httpClientFactory.CreateClient("DiscoveryCacheHttpClient"), discoveryPolicy);
        });
    }

    internal static void AddDiscoveryCacheClient(this IServiceCollection services)
    {
        services.AddHttpClient("DiscoveryCacheHttpClient").ConfigureHttpClient((serviceProvider, httpClient) =>
        {
            var optionsAccessor = serviceProvider.GetRequiredService<IOptions<DiscoveryCacheOptions>>();

            // This is the post-configured Url, so it is IdentityOptions.Url whenever that was set.
            httpClient.BaseAddress = optionsAccessor.Value.Url;

            httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
        }).ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
        {
            // Handler settings come from the shared core helper and are keyed by this client's
            // name.
            messageHandler.AddDefaultHttpMessageHandlerConfiguration("DiscoveryCacheHttpClient", serviceProvider);
        });
    }

    internal static void AddIdentityContext(this IServiceCollection services)
    {
        // The empty Configure registers the options infrastructure for IdentityContext, so
        // IOptions<IdentityContext> resolves even with no configuration binding.
        services.Configure<IdentityContext>((_) =>
        {
        });

        // As a factory registration, the updater is resolved only when IdentityContext options are
        // first built; IOptions caches that value, so every consumer shares the instance holding
        // this updater.
        services.AddSingleton<IConfigureOptions<IdentityContext>>(serviceProvider =>
        {
            var claimsPrincipalUpdater = serviceProvider.GetRequiredService<IClaimsPrincipalUpdater>();

            return new ConfigureNamedOptions<IdentityContext>(Options.Options.DefaultName, options =>
            {
                options.ClaimsPrincipalUpdater = claimsPrincipalUpdater;
            });
        });
    }

    internal static void AddClaimsPrincipalProvider(this IServiceCollection services)
    {
        // One concrete singleton is registered and both interfaces forward to it, so the provider
        // and the updater share state; mapping each interface to the type directly would create
        // two separate instances.
        services.AddSingleton<ClaimsPrincipalProvider>();
        services.AddSingleton<IClaimsPrincipalProvider>(serviceProvider => serviceProvider
            .GetRequiredService<ClaimsPrincipalProvider>());
        services.AddSingleton<IClaimsPrincipalUpdater>(serviceProvider => serviceProvider
            .GetRequiredService<ClaimsPrincipalProvider>());
        services.AddSingleton<IAccessTokenValidator, AccessTokenValidator>();
    }

    internal static void AddIdentityService(this IServiceCollection services)
    {
        // Forwarding keeps the concrete and the interface registrations on one instance.
        services.AddSingleton<IdentityService>();
        services.AddSingleton<IIdentityService>(serviceProvider => serviceProvider
            .GetRequiredService<IdentityService>());
    }

    /// <summary>
    /// Adds identity clients to the application.
    /// </summary>
    /// <param name="services">The service collection to add services to.</param>
    /// <param name="configuration">The configuration for <see cref="IdentityClientOptions"/>.</param>
    public static void AddIdentityClient(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddIdentityClientConfiguration(configuration);
        services.AddIdentityHttpClient();

        // Transient: each resolution creates a new IdentityClient with a fresh HttpClient from the
        // factory. It needs an IDiscoveryCache, so AddDiscoveryCache must also have been called,
        // or GetRequiredService throws.
        services.AddTransient<IIdentityClient>(serviceProvider =>
        {
            var httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();

            var httpClient = httpClientFactory.CreateClient("IdentityHttpClient");

            return new IdentityClient(httpClient, serviceProvider.GetRequiredService<IDiscoveryCache>(),
                serviceProvider.GetRequiredService<ILogger<IdentityClient>>(),
                serviceProvider.GetRequiredService<IOptions<IdentityClientOptions>>());
        });
    }

    internal static void AddIdentityBrowserClient(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddIdentityBrowserClientConfiguration(configuration);
        services.AddIdentityHttpClient();
        // As a singleton, its constructor captures the option values once.
        services.AddSingleton<IIdentityBrowserClient, IdentityBrowserClient>();
    }

    private static void AddIdentityHttpClient(this IServiceCollection services)
    {
        services.AddHttpClient("IdentityHttpClient").ConfigureHttpClient((serviceProvider, httpClient) =>
        {
            var optionsAccessor = serviceProvider.GetRequiredService<IOptions<IdentityOptions>>();

            // Relative request paths sent through this client resolve against IdentityOptions.Url.
            httpClient.BaseAddress = optionsAccessor.Value.Url;

            httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
        }).ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
        {
            messageHandler.AddDefaultHttpMessageHandlerConfiguration("IdentityHttpClient", serviceProvider);
        });
    }

    internal static void AddKeycloakClient(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddKeycloakClientConfiguration(configuration);

        // The name ties the configuration below to the KeycloakClient instances created for
        // IKeycloakClient.
        services
            .AddHttpClient<IKeycloakClient, KeycloakClient>("KeycloakHttpClientName")
            .ConfigureHttpClient((serviceProvider, httpClient) =>
            {
                var optionsAccessor = serviceProvider.GetRequiredService<IOptions<IdentityOptions>>();

                httpClient.BaseAddress = optionsAccessor.Value.Url;

                // IdentityContext comes from cached options, so it is one shared instance. Its
                // AccessToken is read each time a Keycloak client is created, and a token set or
                // changed later doesn't reach clients that already exist.
                var identityContext = serviceProvider.GetRequiredService<IOptions<IdentityContext>>().Value;
                // With no token yet, the client is created without an Authorization header rather
                // than with an empty bearer value.
                if (!string.IsNullOrEmpty(identityContext.AccessToken))
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",
                        identityContext.AccessToken);
                }

                httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
                httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
            })
            .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
            {
                messageHandler.AddDefaultHttpMessageHandlerConfiguration("KeycloakHttpClientName", serviceProvider);
            });
    }

    internal static void AddDiscoveryCacheConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<DiscoveryCacheOptions>(configuration.GetSection(IdentitySectionName));
        services.AddSingleton<IValidateOptions<DiscoveryCacheOptions>, ValidateDiscoveryCacheOptions>();
        // Validation runs when the host starts, so a missing Required value fails startup rather
        // than the first access to the options.
        services.AddOptionsWithValidateOnStart<DiscoveryCacheOptions, ValidateDiscoveryCacheOptions>();
    }

    internal static void AddIdentityConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<IdentityOptions>(configuration.GetSection(IdentitySectionName));
        services.AddSingleton<IValidateOptions<IdentityOptions>, ValidateIdentityOptions>();
        services.AddOptionsWithValidateOnStart<IdentityOptions, ValidateIdentityOptions>();
    }

    internal static void AddIdentityClientConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<IdentityClientOptions>(configuration.GetSection(IdentitySectionName));
        services.AddSingleton<IValidateOptions<IdentityClientOptions>, ValidateIdentityClientOptions>();
        services.AddOptionsWithValidateOnStart<IdentityClientOptions, ValidateIdentityClientOptions>();
    }

    internal static void AddIdentityBrowserClientConfiguration(this IServiceCollection services,
        IConfiguration configuration)
    {
        services.Configure<IdentityBrowserClientOptions>(configuration.GetSection(IdentitySectionName));
        services.AddSingleton<IValidateOptions<IdentityBrowserClientOptions>, ValidateIdentityBrowserClientOptions>();
        services.AddOptionsWithValidateOnStart<IdentityBrowserClientOptions, ValidateIdentityBrowserClientOptions>();
    }

    internal static void AddKeycloakClientConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<KeycloakClientOptions>(configuration.GetSection(IdentitySectionName));
        services.AddSingleton<IValidateOptions<KeycloakClientOptions>, ValidateKeycloakClientOptions>();
        services.AddOptionsWithValidateOnStart<KeycloakClientOptions, ValidateKeycloakClientOptions>();
    }
}
