/*
 * When a "Bearer" authentication scheme is registered, adds an HTTP bearer security scheme to the
 * OpenAPI document. It then attaches that scheme to each operation whose endpoint carries an
 * AuthorizeAttribute. Endpoints are matched to operations where the endpoint name equals the
 * operation id. Every described endpoint therefore needs endpoint-name metadata with a unique
 * name, and every operation id must be in that map. Without a Bearer scheme, the document is left
 * unchanged.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.OpenApi;
using Microsoft.AspNetCore.Routing;
using Microsoft.OpenApi;
using OpenApiSecurityScheme = Microsoft.OpenApi.OpenApiSecurityScheme;

namespace Lorronix.Library.Services.OpenApi;

public class BearerSecuritySchemeTransformer : IOpenApiDocumentTransformer
{
    private readonly IAuthenticationSchemeProvider _authenticationSchemeProvider;

    public BearerSecuritySchemeTransformer(IAuthenticationSchemeProvider authenticationSchemeProvider)
    {
        _authenticationSchemeProvider = authenticationSchemeProvider;
    }

    public async Task TransformAsync(OpenApiDocument document, OpenApiDocumentTransformerContext context, CancellationToken cancellationToken)
    {
        // The scheme name comparison is ordinal, so "bearer" in another case does not match.
        if ((await _authenticationSchemeProvider.GetAllSchemesAsync()).Any(authScheme => string.Equals(authScheme.Name, "Bearer", StringComparison.Ordinal)))
        {
            var requirements = new OpenApiSecurityScheme
            {
                Type = SecuritySchemeType.Http,
                Scheme = "bearer",
                In = ParameterLocation.Header,
                BearerFormat = "Json Web Token",
                Name = "Authorization"
            };
            document.Components ??= new OpenApiComponents();
            document.Components.SecuritySchemes ??= new Dictionary<string, IOpenApiSecurityScheme>(StringComparer.Ordinal);
            document.Components.SecuritySchemes["Bearer"] = requirements;

            // Maps each endpoint name to whether an AuthorizeAttribute is present. First throws
            // for an endpoint without a name, and ToDictionary throws on duplicate names.
            var endpointAuthorization = context.DescriptionGroups
                .SelectMany(g => g.Items)
                .Select(i => new
                {
                    Id = i.ActionDescriptor.EndpointMetadata.OfType<IEndpointNameMetadata>().First().EndpointName,
                    Authorize = i.ActionDescriptor.EndpointMetadata.OfType<AuthorizeAttribute>().Any()
                })
                .ToDictionary(e => e.Id, e => e.Authorize, StringComparer.Ordinal);

            foreach (var operation in document.Paths
                         .Where(p => p.Value.Operations != null)
                         .SelectMany(p => p.Value.Operations!)
                         .Select(kvp => kvp.Value)
                         .ToArray())
            {
                // Operations without an id are skipped. Existing security requirements are kept,
                // and the Bearer requirement is appended to them.
                if (operation.OperationId != null && endpointAuthorization[operation.OperationId])
                {
                    operation.Security ??= [];
                    operation.Security.Add(new OpenApiSecurityRequirement
                    {
                        [new OpenApiSecuritySchemeReference("Bearer", document)] = new List<string>()
                    });
                }
            }
        }
    }
}
