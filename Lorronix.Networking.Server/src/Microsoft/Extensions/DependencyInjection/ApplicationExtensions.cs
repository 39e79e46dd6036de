/*
 * Applies an optional URL path base, read from the Infrastructure configuration section, to the
 * request pipeline.
 */
using System.Net.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Sinks.Graylog;
using Serilog.Sinks.Graylog.Core.Transport;
using Serilog.Sinks.Graylog.Core.Transport.Http;
using InfrastructureOptions = Lorronix.Networking.Server.Configuration.InfrastructureOptions;

namespace Microsoft.Extensions.DependencyInjection;

public static class ApplicationExtensions
{
    public static void TryToAddUrlPathBase(this IApplicationBuilder app, IConfiguration configuration)
    {
        var infrastructureOptions = configuration.GetSection("Infrastructure").Get<InfrastructureOptions>();
        // Nothing happens when the section or UrlPathBase is null or empty. Otherwise UsePathBase
        // splits /svc/items into PathBase /svc and Path /items.
        if (!string.IsNullOrEmpty(infrastructureOptions?.UrlPathBase))
        {
            app.UsePathBase(infrastructureOptions.UrlPathBase);
        }
    }
}
