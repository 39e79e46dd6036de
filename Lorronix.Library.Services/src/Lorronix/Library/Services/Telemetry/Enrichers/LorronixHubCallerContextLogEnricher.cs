/*
 * Turns the hub caller's user claims, and the headers of the connection's underlying HTTP request,
 * into log tags for records written during a hub method call.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.Enrichment;
using Lorronix.Library.Services.SignalR;

namespace Lorronix.Library.Services.Telemetry.Enrichers;

/// <summary>
/// Adds the same tags as the HTTP enricher, but from the hub call set by LorronixHubFilter, so hub
/// logs carry the same keys.
/// </summary>
internal sealed class LorronixHubCallerContextLogEnricher(IServiceProvider serviceProvider) : ILogEnricher
{
    public void Enrich(IEnrichmentTagCollector collector)
    {
        // LorronixHubFilter sets this around each hub method and clears it afterwards, so logs
        // written after the call has finished see null and return here.
        HubCallerContext? hubCallerContext = serviceProvider.GetService<IHubCallerContextAccessor>()?.HubCallerContext;
        if (hubCallerContext is null)
        {
            return;
        }

        string? organizationId = hubCallerContext.User?.GetOrganizationId();
        if (!string.IsNullOrEmpty(organizationId))
        {
            collector.Add("Lorronix.Organization.Id", organizationId);
        }

        string? userId = hubCallerContext.User?.GetUserId();
        if (!string.IsNullOrEmpty(userId))
        {
            collector.Add("Lorronix.User.Id", userId);
        }

        // GetHttpContext can return null for a connection that has no HttpContext; the
        // null-conditional then skips the three header tags, while the claim tags above are still
        // added.
        string? clientId = hubCallerContext.GetHttpContext()?.Request.GetLorronixClientId();
        if (!string.IsNullOrEmpty(clientId))
        {
            collector.Add("Lorronix.Client.Id", clientId);
        }

        string? clientBrand = hubCallerContext.GetHttpContext()?.Request.GetLorronixClientBrand();
        if (!string.IsNullOrEmpty(clientBrand))
        {
            collector.Add("Lorronix.Client.Brand", clientBrand);
        }

        string? version = hubCallerContext.GetHttpContext()?.Request.GetLorronixVersion();
        if (!string.IsNullOrEmpty(version))
        {
            collector.Add("Lorronix.Version", version);
        }
    }
}
