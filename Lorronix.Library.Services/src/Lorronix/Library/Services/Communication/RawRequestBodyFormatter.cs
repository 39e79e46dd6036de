/*
 * Passes a JSON or XML request body to a string action parameter as raw, unparsed text. MVC
 * selects this formatter only for those two content types, and only when the target type is
 * string.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.Net.Http.Headers;

namespace Lorronix.Library.Services.Communication;

public class RawRequestBodyFormatter : InputFormatter
{
    public RawRequestBodyFormatter()
    {
        SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/json"));
        SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/xml"));
    }

    protected override bool CanReadType(System.Type type)
    {
        return type == typeof(string);
    }

    public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context)
    {
        var request = context.HttpContext.Request;

        using (var reader = new System.IO.StreamReader(request.Body))
        {
            // The whole body is read into one string, so an empty body yields an empty string. No
            // cancellation token is passed, so a client abort does not stop the read.
            return await InputFormatterResult.SuccessAsync(await reader.ReadToEndAsync(CancellationToken.None));
        }
    }
}
