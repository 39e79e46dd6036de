/*
 * Sets up log enrichment for a web application in one call. The private metadata step runs first
 * so the service enricher has an ApplicationMetadata whose BuildVersion comes from the version
 * provider. Host-dependent settings are supplied through IConfigureOptions factories, because they
 * need services from the built container.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.Enrichment;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Services.Telemetry.Enrichers;

namespace Microsoft.AspNetCore.Builder;

public static class WebApplicationBuilderExtensions
{
    /// <summary>
    /// Registers log enrichment for the web app: ambient build metadata, process and application
    /// enrichers, and the two Lorronix enrichers for HTTP requests and hub calls.
    /// </summary>
    public static void AddLorronixTelemetry(this WebApplicationBuilder webApplicationBuilder)
    {
        webApplicationBuilder.AddLorronixApplicationMetadata();

        // The delegate is empty because these options are set by the IConfigureOptions registered
        // below, which needs IHostEnvironment from the container.
        webApplicationBuilder.Logging.EnableEnrichment(builderOptions => { });

        webApplicationBuilder.Services.AddSingleton<IConfigureOptions<LoggerEnrichmentOptions>>(serviceProvider =>
        {
            var hostEnvironment = serviceProvider.GetRequiredService<IHostEnvironment>();

            return new ConfigureNamedOptions<LoggerEnrichmentOptions>(Options.DefaultName, options =>
            {
                // Stack traces and exception messages are captured only in the Development
                // environment.
                options.CaptureStackTraces = hostEnvironment.IsDevelopment();
                options.IncludeExceptionMessage = hostEnvironment.IsDevelopment();
            });
        });

        webApplicationBuilder.Services.AddProcessLogEnricher(static options =>
        {
            options.ThreadId = true;
        });

        webApplicationBuilder.Services.AddServiceLogEnricher(static options =>
        {
            // Takes BuildVersion from ApplicationMetadata, which AddLorronixApplicationMetadata
            // fills from the version provider.
            options.BuildVersion = true;
        });

        // Both enrichers run for every log record, and each one adds tags only when its own
        // context is present.
        webApplicationBuilder.Services.AddSingleton<ILogEnricher, LorronixHttpContextLogEnricher>();
        webApplicationBuilder.Services.AddSingleton<ILogEnricher, LorronixHubCallerContextLogEnricher>();
    }

    private static void AddLorronixApplicationMetadata(this WebApplicationBuilder webApplicationBuilder)
    {
        webApplicationBuilder.Configuration.AddApplicationMetadata(webApplicationBuilder.Environment);

        // Binds ApplicationMetadata from the AmbientMetadata:Application configuration section.
        webApplicationBuilder.Services.AddApplicationMetadata(
            webApplicationBuilder.Configuration.GetSection("AmbientMetadata:Application"));

        // This is registered after the binding, so it runs later and the version provider's value
        // replaces any BuildVersion from configuration; if IVersionProvider is not registered,
        // resolving the options throws.
        webApplicationBuilder.Services.AddSingleton<IConfigureOptions<Microsoft.Extensions.AmbientMetadata.ApplicationMetadata>>(serviceProvider =>
        {
            var versionProvider = serviceProvider.GetRequiredService<Lorronix.Library.Core.Utilities.IVersionProvider>();

            return new ConfigureNamedOptions<Microsoft.Extensions.AmbientMetadata.ApplicationMetadata>(Options.DefaultName, options =>
            {
                options.BuildVersion = versionProvider.GetVersion().ToString();
            });
        });
    }
}
