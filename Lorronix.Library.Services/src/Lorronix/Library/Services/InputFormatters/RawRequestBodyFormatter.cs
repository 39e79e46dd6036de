/*
 * MVC input formatter that binds string parameters to the raw request body for JSON or XML content
 * types, without parsing it. CanReadType limits it to string targets, and the body is read to the
 * end as text into the result.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.Net.Http.Headers;

namespace Lorronix.Library.Services.InputFormatters;

public class RawRequestBodyFormatter : InputFormatter
{
    public RawRequestBodyFormatter()
    {
        SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/json"));
        SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/xml"));
    }

    protected override bool CanReadType(Type type)
    {
        return type == typeof(string);
    }

    public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context)
    {
        var request = context.HttpContext.Request;
        using var reader = new StreamReader(request.Body);
        return await InputFormatterResult.SuccessAsync(await reader.ReadToEndAsync(CancellationToken.None));
    }
}
