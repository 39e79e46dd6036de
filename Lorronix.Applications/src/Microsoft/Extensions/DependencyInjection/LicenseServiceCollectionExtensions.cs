/*
 * Registers the license client stack: a named HttpClient aimed at the configured license server,
 * an ActivateClient built on it, and the server connection, expiration and activation services,
 * all as singletons. The client's bearer header comes from the LicenseContext options instance
 * that ActivationService fills in. Resolving the client needs IOptions<LicenseConfiguration> and
 * IOptions<JsonSerializerOptions> to be available.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Options;
using Lorronix.Applications.License;
using Lorronix.Library.Core.Extensions;
using LorronixLicenseServer.Security;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class LicenseServiceCollectionExtensions
    {
        private const string LicenseActivationHttpClientName = "LicenseActivationHttpClientName";

        public static void AddLicenseClient(this IServiceCollection services)
        {
            // The empty configure action only registers LicenseContext with the options system, so
            // IOptions<LicenseContext> resolves to one shared instance whose Token is set at run
            // time.
            services.Configure<LicenseContext>(_ => { });

            services
                .AddHttpClient(LicenseActivationHttpClientName)
                .ConfigureHttpClient((serviceProvider, httpClient) =>
                {
                    // Base address
                    var licenseConfiguration = serviceProvider
                        .GetRequiredService<IOptions<LicenseConfiguration>>()
                        .Value;
                    httpClient.BaseAddress = licenseConfiguration.ServerUrl;

                    // JWT
                    var licenseData = serviceProvider.GetRequiredService<IOptions<LicenseContext>>().Value;
                    // The header is taken when a client is created, so a token set later is not
                    // seen by a client that already exists. With no token, requests go out without
                    // an Authorization header.
                    if (!string.IsNullOrEmpty(licenseData.Token))
                    {
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", licenseData.Token);
                    }

                    // Default headers
                    httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
                })
                .ConfigureHttpMessageHandlerBuilder(builder =>
                {
                    // Handler extras are applied only when the primary handler is an
                    // HttpClientHandler; any other handler type is left as built.
                    if (builder.PrimaryHandler is not HttpClientHandler httpClientHandler)
                    {
                        return;
                    }

                    httpClientHandler.AddDefaultHttpClientHandlerConfiguration(LicenseActivationHttpClientName, builder.Services);
                });

            services.AddSingleton<IActivateClient>(serviceProvider =>
            {
                var httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
                var serializationOptions = serviceProvider.GetRequiredService<IOptions<JsonSerializerOptions>>().Value;
                // Being a singleton, the ActivateClient takes one HttpClient from the factory on
                // first resolution and keeps it, with the bearer header of that moment.
                return new ActivateClient(httpClientFactory.CreateClient(LicenseActivationHttpClientName), serializationOptions) { ReadResponseAsString = true };
            });
            services.AddSingleton<ILicenseServerConnection, LicenseServerConnection>();
            services.AddSingleton<ILicenseExpirationService, LicenseExpirationService>();
            services.AddSingleton<IActivationService, ActivationService>();
        }
    }
}
