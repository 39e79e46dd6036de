/*
 * Adds organization, user and client tags to log records written while an HTTP request is being
 * handled, taking claims from the request's user and values from the Lorronix request headers.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.Enrichment;

namespace Lorronix.Library.Services.Telemetry.Enrichers;

internal sealed class LorronixHttpContextLogEnricher(IServiceProvider serviceProvider) : ILogEnricher
{
    public void Enrich(IEnrichmentTagCollector collector)
    {
        // The accessor is resolved on each call rather than injected, so this singleton sees the
        // current request; if no accessor is registered or no request is active, nothing is added.
        HttpContext? httpContext = serviceProvider.GetService<IHttpContextAccessor>()?.HttpContext;
        if (httpContext is null)
        {
            return;
        }

        string? organizationId = httpContext.User?.GetOrganizationId();
        // Each tag is added only when its value is non-empty, so a missing claim or header leaves
        // that key off the record.
        if (!string.IsNullOrEmpty(organizationId))
        {
            collector.Add("Lorronix.Organization.Id", organizationId);
        }

        string? userId = httpContext.User?.GetUserId();
        if (!string.IsNullOrEmpty(userId))
        {
            collector.Add("Lorronix.User.Id", userId);
        }

        string? clientId = httpContext.Request.GetLorronixClientId();
        if (!string.IsNullOrEmpty(clientId))
        {
            collector.Add("Lorronix.Client.Id", clientId);
        }

        string? clientBrand = httpContext.Request.GetLorronixClientBrand();
        if (!string.IsNullOrEmpty(clientBrand))
        {
            collector.Add("Lorronix.Client.Brand", clientBrand);
        }

        string? version = httpContext.Request.GetLorronixVersion();
        if (!string.IsNullOrEmpty(version))
        {
            collector.Add("Lorronix.Version", version);
        }
    }
}
