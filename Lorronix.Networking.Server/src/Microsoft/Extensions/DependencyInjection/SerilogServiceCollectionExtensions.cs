/*
 * Registers a Graylog log sink built from Serilog configuration, together with a named HttpClient
 * for it. When the sink uses HTTP transport, its requests go through IHttpClientFactory.
 * AddGraylogSink switches HTTP transport to a custom one whose client asks the factory for
 * GraylogHttpClientName. AddGraylogClient registers that named client and its settings.
 */
using System;
using System.Net.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Sinks.Graylog;
using Serilog.Sinks.Graylog.Core;
using Serilog.Sinks.Graylog.Core.Transport;
using Serilog.Sinks.Graylog.Core.Transport.Http;

namespace Microsoft.Extensions.DependencyInjection;

public static class SerilogServiceCollectionExtensions
{
    /// <summary>
    /// This is the name shared by the AddGraylogClient registration and
    /// InternalHttpTransportClient.CreateHttpClient, so both must use the same value.
    /// </summary>
    public const string GraylogHttpClientName = "GraylogHttpClient";

    public static void AddGraylogSink(this IServiceCollection services, int sinkIndex)
    {
        // The sink is built lazily, when ILogEventSink is first resolved. It is then kept as a
        // singleton.
        services.AddSingleton<ILogEventSink>(serviceProvider =>
        {
            var configuration = serviceProvider.GetRequiredService<IConfiguration>();
            // The index selects the entry in the Serilog WriteTo array. For example, 2 reads
            // Serilog:WriteTo:2:Args. Invariant culture keeps the digits culture-neutral.
            var graylogSinkOptions =
                configuration.GetSection("Serilog:WriteTo:" + sinkIndex.ToString(System.Globalization.CultureInfo.InvariantCulture) + ":Args")
                    .Get<GraylogSinkOptions>();
            // These lines write to Serilog's internal diagnostic log, which prints only when
            // SelfLog has been enabled.
            SelfLog.WriteLine("Graylog HostnameOrAddress: {0}", graylogSinkOptions.HostnameOrAddress);
            SelfLog.WriteLine("Graylog Facility: {0}", graylogSinkOptions.Facility);
            SelfLog.WriteLine("Graylog Port: {0}", graylogSinkOptions.Port);
            SelfLog.WriteLine("Graylog TransportType: {0}", graylogSinkOptions.TransportType);
            SelfLog.WriteLine("Graylog UseSsl: {0}", graylogSinkOptions.UseSsl);
            
            // HTTP transport is rewritten to Custom with a factory, so the sink builds
            // HttpTransport over InternalHttpTransportClient. The factory closure captures the
            // same serviceProvider and options instance.
            if (graylogSinkOptions.TransportType == TransportType.Http)
            {
                graylogSinkOptions.TransportType = TransportType.Custom;
                graylogSinkOptions.TransportFactory = () =>
                    new HttpTransport(new InternalHttpTransportClient(serviceProvider, graylogSinkOptions));
            }

            return new GraylogSink(graylogSinkOptions);
        });
    }

    public static void AddGraylogClient(this IServiceCollection services)
    {
        // Passing null skips the extra builder configuration, because the overload invokes the
        // callback with ?.
        AddGraylogClient(services, configureHttpClientBuilder: null);
    }

    public static void AddGraylogClient(this IServiceCollection services, Action<IHttpClientBuilder> configureHttpClientBuilder)
    {
        var builder = services.AddHttpClient(GraylogHttpClientName)
            .ConfigureHttpClient(httpClient =>
            {
                // Disabling ExpectContinue stops the client from sending Expect: 100-continue, so
                // the body goes out without waiting for an interim response.
                httpClient.DefaultRequestHeaders.ExpectContinue = false;
                httpClient.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue
                {
                    NoCache = true,
                };
            })
            .ConfigureHttpMessageHandlerBuilder(builder =>
            {
                var env = builder.Services.GetRequiredService<Microsoft.Extensions.Hosting.IHostEnvironment>();
                // Only in the Development environment, and only when the primary handler is an
                // HttpClientHandler, is any server certificate accepted.
                if (env.IsDevelopment())
                {
                    if (builder.PrimaryHandler is HttpClientHandler httpClientHandler)
                    {
                        httpClientHandler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
                    }
                }
            });

        // This lets callers add handlers or settings to the same named client after the defaults
        // above are applied.
        configureHttpClientBuilder?.Invoke(builder);
    }
    
    /// <summary>
    /// An HTTP transport client that takes its HttpClient from IHttpClientFactory instead of
    /// creating one itself.
    /// </summary>
    public sealed class InternalHttpTransportClient : HttpTransportClient
    {
        private readonly IServiceProvider _serviceProvider;

        public InternalHttpTransportClient(IServiceProvider serviceProvider, GraylogSinkOptionsBase graylogSinkOptions)
            : base(graylogSinkOptions)
        {
            _serviceProvider = serviceProvider;
        }

        protected override System.Net.Http.HttpClient CreateHttpClient()
        {
            // The factory is resolved on each call and hands out a client configured by the
            // GraylogHttpClientName registration.
            return _serviceProvider.GetRequiredService<IHttpClientFactory>().CreateClient(GraylogHttpClientName);
        }

        protected override void ConfigureHttpClient(System.Net.Http.HttpClient httpClient)
        {
            base.ConfigureHttpClient(httpClient);
        }
    }
}
