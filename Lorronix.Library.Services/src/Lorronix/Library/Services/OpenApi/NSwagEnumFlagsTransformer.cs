/*
 * For [Flags] enums, rewrites the schema as an integer and adds x-enumFlags and x-enumNames
 * extensions plus the numeric values. Names and values both come from Enum.GetValues, so they line
 * up by position. Example: a [Flags] enum with None = 0, Read = 1 and Write = 2 yields names
 * ["None","Read","Write"] and values [0,1,2].
 */
using System.Reflection;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.OpenApi;
using Microsoft.OpenApi;

namespace Lorronix.Library.Services.OpenApi;

public class NSwagEnumFlagsTransformer : IOpenApiSchemaTransformer
{
    public Task TransformAsync(OpenApiSchema schema, OpenApiSchemaTransformerContext context, CancellationToken cancellationToken)
    {
        var type = context.JsonTypeInfo.Type;
        if (type.IsEnum && type.GetCustomAttribute<FlagsAttribute>() != null)
        {
            schema.Type = Microsoft.OpenApi.JsonSchemaType.Integer;
            (schema.Extensions ??= new Dictionary<string, IOpenApiExtension>(StringComparer.Ordinal))["x-enumFlags"] = new JsonNodeExtension(JsonValue.Create(true));
            schema.Extensions["x-enumNames"] = new JsonNodeExtension(new JsonArray(Enum.GetValues(type).Cast<object>().Select(o => JsonValue.Create(o.ToString())).ToArray()));
            schema.Enum ??= [];
            foreach (var enumValue in Enum.GetValues(type))
            {
                // Unboxing to int requires the enum's underlying type to be int; existing Enum
                // entries are kept and these are appended.
                schema.Enum.Add(JsonValue.Create((int)enumValue));
            }
        }

        return Task.CompletedTask;
    }
}
