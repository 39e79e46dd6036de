/*
 * Tells session create and delete requests apart by HTTP method and case-insensitive path.
 */
namespace Lorronix.Sessions.Server.Extensions;

public static class HttpContextExtensions
{
    /// <summary>
    /// True for POST /api/sessions.
    /// </summary>
    public static bool IsSessionCreateRequest(this HttpContext httpContext)
    {
        // Exact path match: a trailing slash or an extra segment gives false.
        return HttpMethods.IsPost(httpContext.Request.Method) &&
               httpContext.Request.Path.Equals("/api/sessions", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// True for DELETE /api/sessions/{sessionId}.
    /// </summary>
    public static bool IsSessionDeleteRequest(this HttpContext httpContext)
    {
        // The rest after the prefix must be longer than one character, so /api/sessions/ fails and
        // /api/sessions/abc passes.
        return HttpMethods.IsDelete(httpContext.Request.Method) &&
               httpContext.Request.Path.StartsWithSegments("/api/sessions", StringComparison.OrdinalIgnoreCase, out var rest) &&
               rest.HasValue && rest.Value.Length > 1;
    }
}
