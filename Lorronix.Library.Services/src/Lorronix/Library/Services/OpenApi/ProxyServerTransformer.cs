/*
 * Rewrites the first server URL of the OpenAPI document from the current request's forwarded
 * headers, applying proto, then host, then prefix. The first header found trims the server list to
 * its first entry, and later headers edit that same entry. Without a current request, or without
 * any of the three headers, the servers are left as they are, apart from a null list becoming
 * empty.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.OpenApi;
using Microsoft.Extensions.Primitives;
using Microsoft.OpenApi;

namespace Lorronix.Library.Services.OpenApi;

/// <summary>
/// Better support for X-Forwarded-Host, X-Forwarded-Proto, X-Forwarded-Prefix
/// </summary>
public class ProxyServerTransformer : IOpenApiDocumentTransformer
{
    private readonly IHttpContextAccessor _httpContextAccessor;

    public ProxyServerTransformer(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    public Task TransformAsync(OpenApiDocument document, OpenApiDocumentTransformerContext context, CancellationToken cancellationToken)
    {
        document.Servers ??= [];

        var changed = false;
        if (_httpContextAccessor.HttpContext != null)
        {
            ChangeUrl(document.Servers, _httpContextAccessor.HttpContext.Request.Headers, ForwardedHeadersDefaults.XForwardedProtoHeaderName,
                (uriBuilder, stringValues) => uriBuilder.Scheme = stringValues.ToString(), ref changed);
            ChangeUrl(document.Servers, _httpContextAccessor.HttpContext.Request.Headers, ForwardedHeadersDefaults.XForwardedHostHeaderName,
                (uriBuilder, stringValues) => { uriBuilder.Host = stringValues.ToString(); uriBuilder.Port = -1; }, ref changed);
            // The prefix is prepended to the existing path: prefix /api with path / gives /api/.
            ChangeUrl(document.Servers, _httpContextAccessor.HttpContext.Request.Headers, ForwardedHeadersDefaults.XForwardedPrefixHeaderName,
                (uriBuilder, stringValues) => uriBuilder.Path = stringValues.ToString() + uriBuilder.Path, ref changed);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// When the header exists, servers must hold at least one entry with a non-null Url. Several
    /// header values are joined with commas by ToString.
    /// </summary>
    private static void ChangeUrl(IList<OpenApiServer> servers, IHeaderDictionary headers, string headerName, Action<UriBuilder, StringValues> callback, ref bool changed)
    {
        if (headers.TryGetValue(headerName, out var stringValues))
        {
            if (!changed)
            {
                changed = true;

                var server = servers[0];
                servers.Clear();
                servers.Add(server);
            }

            var uriBuilder = new UriBuilder(servers[0].Url!);
            // Clears a port that is the scheme default, so a later scheme change uses the new
            // scheme's default. For example, http on port 80 switched to https ends with no
            // explicit port, not https on port 80.
            if (uriBuilder.Uri.IsDefaultPort)
            {
                uriBuilder.Port = -1;
            }

            callback.Invoke(uriBuilder, stringValues);

            servers[0].Url = uriBuilder.Uri.ToString();
        }
    }
}
