/*
 * NetSparkle web file downloader that takes its HttpClient from the "ApplicationUpdaterHttpClient"
 * named client and ignores the handler argument. The constructor calls PrepareToDownloadFile only
 * after the factory field is set. If CreateHttpClient runs while the field is still null, it
 * returns null instead of throwing.
 */
using NetSparkleUpdater.Downloaders;
using NetSparkleUpdater.Interfaces;

namespace Lorronix.Applications.Updates;

internal sealed class LorronixSparkleUpdateDownloader : WebFileDownloader
{
    private readonly IHttpClientFactory _httpClientFactory;

    public LorronixSparkleUpdateDownloader(
        IHttpClientFactory httpClientFactory,
        ILogger logger
    ) : base(logger)
    {
        _httpClientFactory = httpClientFactory;
        PrepareToDownloadFile();
    }

    protected override HttpClient? CreateHttpClient(HttpClientHandler? handler)
    {
        return _httpClientFactory?.CreateClient("ApplicationUpdaterHttpClient");
    }
}
