/*
 * Makes NetSparkle's appcast downloads use the named "ApplicationUpdaterHttpClient" from
 * IHttpClientFactory, so that client's registration supplies its handlers and settings.
 */
using System.Net.Http;
using NetSparkleUpdater.Downloaders;

namespace Lorronix.Applications.Updates;

internal sealed class LorronixSparkleAppCastDataDownloader : WebRequestAppCastDataDownloader
{
    private readonly IHttpClientFactory _httpClientFactory;

    public LorronixSparkleAppCastDataDownloader(IHttpClientFactory httpClientFactory)
    {
        this._httpClientFactory = httpClientFactory;
    }
    
    /// <summary>
    /// The handler argument passed by the base class is not used.
    /// </summary>
    protected override HttpClient CreateHttpClient(HttpClientHandler handler) => this._httpClientFactory.CreateClient("ApplicationUpdaterHttpClient");
}
