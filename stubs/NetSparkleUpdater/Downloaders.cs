// Stand-in for NetSparkleUpdater (not served): the appcast and update downloaders over HttpClient.
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater.Downloaders;

public class WebRequestAppCastDataDownloader : IAppCastDataDownloader
{
    public async Task<string> DownloadAndGetAppCastDataAsync(string url)
    {
        var httpClient = CreateHttpClient(new HttpClientHandler());
        return await httpClient.GetStringAsync(url);
    }

    protected virtual HttpClient CreateHttpClient(HttpClientHandler handler) => new(handler);
}

public class WebFileDownloader(ILogger logger) : IUpdateDownloader
{
    private HttpClient? _httpClient;

    public event ItemDownloadProgressEvent DownloadProgressChanged = (_, _, _) => { };

    public void PrepareToDownloadFile()
    {
        _httpClient ??= CreateHttpClient(new HttpClientHandler());
    }

    /// <summary>
    /// Here completion and failure are only the awaited task and its exception; the library's
    /// downloader also raises a DownloadFileCompleted event and can be cancelled, neither of which
    /// this stub offers.
    /// </summary>
    public async Task StartFileDownload(Uri uri, string downloadFilePath)
    {
        PrepareToDownloadFile();
        logger.PrintMessage("Downloading {0} to {1}", uri, downloadFilePath);
        using var response = await _httpClient!.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();
        var total = response.Content.Headers.ContentLength ?? -1;
        await using var source = await response.Content.ReadAsStreamAsync();
        await using var target = File.Create(downloadFilePath);
        var buffer = new byte[81920];
        long received = 0;
        int read;
        while ((read = await source.ReadAsync(buffer)) > 0)
        {
            await target.WriteAsync(buffer.AsMemory(0, read));
            received += read;
            var percentage = total > 0 ? (int)(received * 100 / total) : 0;
            DownloadProgressChanged(this, null, new ItemDownloadProgressEventArgs(percentage));
        }
    }

    protected virtual HttpClient? CreateHttpClient(HttpClientHandler? handler) => new(handler ?? new HttpClientHandler());
}
