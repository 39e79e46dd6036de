/*
 * Registers Nextcloud access with dependency injection: bound and start-validated options, cloud
 * content and ETag services, two named HTTP clients and the typed clients built on them.
 * AddNextcloud is the entry point and calls the internal helpers in order. The
 * "NextcloudHttpClient" client takes its base address from NextcloudOptions, while
 * "WebDavHttpClient" takes it from NextcloudContext. Both clients read NextcloudContext for
 * credentials each time a client is configured.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lorronix.Library.Content;
using Lorronix.Library.Content.Nextcloud;
using Lorronix.Library.Content.Nextcloud.Core;
using Lorronix.Library.Content.Nextcloud.ProvisioningApi;
using Lorronix.Library.Content.Serialization;
using Lorronix.Library.Content.WebDav;
using Lorronix.Library.Content.ETag;
using Lorronix.Library.Content.Browser;
using Lorronix.Library.Core.Extensions;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.IO.Abstractions;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Nextcloud extension methods for the <see cref="IServiceCollection"/>.
/// </summary>
public static class NextcloudServiceCollectionExtensions
{
    public static void AddNextcloud(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        // Options are registered before the services that resolve them, so every later
        // registration can rely on NextcloudOptions and CloudContentOptions being bound and
        // validated at host start.
        services.AddNextcloudOptions(configuration);
        services.AddCloudContent(configuration);

        services.AddSingleton<INextcloudService, NextcloudService>();
        // The empty action only adds NextcloudContext to the options system, so
        // IOptions<NextcloudContext> resolves for both HTTP client setups.
        services.Configure<NextcloudContext>(_ => { });

        services.AddNextCloudClient();
        services.AddWebDavClient();
        services.AddSingleton<IWebDavClientFactory, WebDavClientFactory>();
        services.AddSingleton<IWebDavService, WebDavService>();
    }

    internal static void AddCloudContent(this IServiceCollection services, IConfiguration configuration)
    {
        // "Content:Url" is the Content API; the cloud content root is the Nextcloud server.
        services.Configure<CloudContentOptions>(configuration.GetSection("Content"));
        // Runs after the section binding above, so a present "Content:Nextcloud:Url" replaces the
        // bound Url; when it is absent, the null result keeps the Url bound from "Content".
        services.Configure<CloudContentOptions>(options => options.Url = configuration.GetValue<Uri>("Content:Nextcloud:Url") ?? options.Url);
        services.AddOptionsWithValidateOnStart<CloudContentOptions, ValidateCloudContentOptions>();
        // TryAdd keeps any IFileSystem registered earlier, such as a test double, and only adds
        // FileSystem when none exists.
        services.TryAddSingleton<IFileSystem, FileSystem>();
        services.AddSingleton<IETagService, ETagService>();
        services.AddSingleton<ICloudContentService, CloudContentService>();
        services.AddSingleton<IBrowserProcessLauncher, BrowserProcessLauncher>();
    }

    internal static void AddNextCloudClient(this IServiceCollection services)
    {
        services.AddHttpClient("NextcloudHttpClient")
            .ConfigureHttpClient((serviceProvider, httpClient) =>
            {
                // These services are resolved each time the factory configures a new client.
                var environment = serviceProvider.GetRequiredService<
                    Lorronix.Library.Core.Environments.IEnvironment>();
                var nextcloudContext =
                    serviceProvider.GetRequiredService<IOptions<NextcloudContext>>();
                var nextcloudOptions =
                    serviceProvider.GetRequiredService<IOptions<NextcloudOptions>>();

                httpClient.BaseAddress = nextcloudOptions.Value.Url;

                httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);

                // The Authorization header is only set when AppPassword is non-empty, so calls
                // made before credentials exist go out without it.
                if (!string.IsNullOrEmpty(nextcloudContext.Value.AppPassword))
                {
                    // Basic credentials are the base64 of "LoginName:AppPassword"; for example
                    // "user" and "pw" give "dXNlcjpwdw==".
                    httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue(
                            "Basic",
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                                nextcloudContext.Value.LoginName + ':' +
                                nextcloudContext.Value.AppPassword)));
                }

                httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

                // A null entry assembly adds nothing before the parenthesis, giving a value like "
                // (HOST)".
                string userAgent =
                    Assembly.GetEntryAssembly()?.GetName().Name +
                    " (" + environment.MachineName + ")";
                httpClient.DefaultRequestHeaders.Add("User-Agent", userAgent);
            })
            .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
            {
                messageHandler.AddDefaultHttpMessageHandlerConfiguration(
                    "NextcloudHttpClient",
                    serviceProvider);
            });

        // The typed clients below resolve "NextcloudHttpClient", so they depend on the named
        // client registered above.
        services.AddNextcloudGeneratedClients();

        services.AddSingleton<INextcloudClient, NextcloudClient>();

        // PostConfigure runs after every Configure call, so the converter is added whatever other
        // JSON setup is registered.
        services.PostConfigure<JsonSerializerOptions>(options =>
        {
            options.Converters.Add(new UserDetailsQuotaConverter());
        });
    }

    private static void AddNextcloudGeneratedClients(this IServiceCollection services)
    {
        // Transient registration gives each resolution a fresh client from the factory, so
        // credential and base-address setup is applied again when the client is created.
        services.AddTransient<INextcloudCoreV2Client>(serviceProvider =>
        {
            var httpClientFactory =
                serviceProvider.GetRequiredService<IHttpClientFactory>();
            var jsonSerializerOptions = serviceProvider
                .GetRequiredService<IOptions<JsonSerializerOptions>>()
                .Value;

            return new NextcloudCoreV2Client(
                httpClientFactory.CreateClient("NextcloudHttpClient"),
                jsonSerializerOptions)
            {
                ReadResponseAsString = true
            };
        });

        services.AddTransient<INextcloudCoreLoginClient>(serviceProvider =>
        {
            var httpClientFactory =
                serviceProvider.GetRequiredService<IHttpClientFactory>();
            var jsonSerializerOptions = serviceProvider
                .GetRequiredService<IOptions<JsonSerializerOptions>>()
                .Value;

            return new NextcloudCoreLoginClient(
                httpClientFactory.CreateClient("NextcloudHttpClient"),
                jsonSerializerOptions)
            {
                ReadResponseAsString = true
            };
        });

        services.AddTransient<INextcloudProvisioningApiCloudClient>(serviceProvider =>
        {
            var httpClientFactory =
                serviceProvider.GetRequiredService<IHttpClientFactory>();
            var jsonSerializerOptions = serviceProvider
                .GetRequiredService<IOptions<JsonSerializerOptions>>()
                .Value;

            return new NextcloudProvisioningApiCloudClient(
                httpClientFactory.CreateClient("NextcloudHttpClient"),
                jsonSerializerOptions)
            {
                ReadResponseAsString = true
            };
        });
    }

    internal static void AddWebDavClient(this IServiceCollection services)
    {
        services.AddHttpClient("WebDavHttpClient")
            .ConfigureHttpClient((serviceProvider, httpClient) =>
            {
                var nextcloudContext =
                    serviceProvider.GetRequiredService<IOptions<NextcloudContext>>();

                // The base address comes from NextcloudContext instead of NextcloudOptions.
                httpClient.BaseAddress = nextcloudContext.Value.BaseAddress;

                httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
                // Unlike the Nextcloud client, this header is always set, even when AppPassword is
                // empty.
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(
                        nextcloudContext.Value.LoginName + ':' +
                        nextcloudContext.Value.AppPassword)));
            })
            .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
            {
                messageHandler.AddDefaultHttpMessageHandlerConfiguration(
                    "WebDavHttpClient",
                    serviceProvider);
            });
    }

    internal static void AddNextcloudOptions(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        // Binds the nested "Content:Nextcloud" section, the same key that AddCloudContent reads
        // for its Url override.
        services.Configure<NextcloudOptions>(configuration
            .GetSection("Content")
            .GetSection("Nextcloud"));
        services.AddSingleton<IValidateOptions<NextcloudOptions>,
            ValidateNextcloudOptions>();
        // Validation on start makes invalid Nextcloud settings fail when the host starts instead
        // of at first use.
        services.AddOptionsWithValidateOnStart<NextcloudOptions, ValidateNextcloudOptions>();
    }
}
