/*
 * Treats any response status from 200 through 299 inclusive as success.
 */
namespace Microsoft.AspNetCore.Http;

public static class HttpResponseExtensions
{
    public static bool IsSuccessStatusCode(this HttpResponse httpResponse)
    {
        return httpResponse.StatusCode >= 200 && httpResponse.StatusCode <= 299;
    }
}
