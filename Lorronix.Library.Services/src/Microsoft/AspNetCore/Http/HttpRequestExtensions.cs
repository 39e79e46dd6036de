/*
 * Extension helpers on HttpRequest that build absolute URLs for content paths and read the
 * Lorronix client headers; each header getter returns null when its header is absent.
 */
namespace Microsoft.AspNetCore.Http;

public static class HttpRequestExtensions
{
    public static string AbsoluteContent(this HttpRequest httpRequest, string contentPath)
    {
        string applicationPath = httpRequest.Scheme + Uri.SchemeDelimiter + httpRequest.Host.Value;

        // Only the scheme and host form the base, so the content path resolves against the site
        // root and any path base is dropped.
        return new Uri(new Uri(applicationPath), contentPath).ToString();
    }

    public static string? GetLorronixClientId(this HttpRequest httpRequest)
    {
        return httpRequest.GetHeader("X-Lorronix-Client-Id");
    }
    public static string? GetLorronixClientBrand(this HttpRequest httpRequest)
    {
        return httpRequest.GetHeader("X-Lorronix-Client-Brand");
    }
    public static string? GetLorronixVersion(this HttpRequest httpRequest)
    {
        return httpRequest.GetHeader("X-Lorronix-Version");
    }
    public static string? GetLorronixSessionId(this HttpRequest httpRequest)
    {
        return httpRequest.GetHeader("X-Lorronix-SessionId");
    }

    private static string? GetHeader(this HttpRequest httpRequest, string name)
    {
        if (httpRequest.Headers.TryGetValue(name, out var value))
        {
            // StringValues converts to a single string, joining repeated header values with
            // commas; a header that is present but empty gives an empty string, not null.
            return value;
        }
        else
        {
            return null;
        }
    }
}
