using System.Net.Http;
using System.Threading;
using WebDav;

namespace Lorronix.Library.Content.WebDav;

/// <inheritdoc cref="IWebDavClientFactory"/>
internal sealed class WebDavClientFactory : IWebDavClientFactory
{
    private readonly IHttpClientFactory _httpClientFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="WebDavClientFactory"/> class.
    /// </summary>
    /// <param name="httpClientFactory">
    /// The <see cref="IHttpClientFactory"/>.
    /// </param>
    public WebDavClientFactory(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    /// <inheritdoc />
    public IWebDavClient Create()
    {
        // The name must match the client registered in AddWebDavClient to get its base address and
        // credentials.
        var httpClient = _httpClientFactory.CreateClient(
            "WebDavHttpClient");

        // Disables the client timeout so long WebDAV transfers are not cut off; cancellation then
        // relies on the passed token.
        httpClient.Timeout = Timeout.InfiniteTimeSpan;

        return new WebDavClient(httpClient);
    }
}
