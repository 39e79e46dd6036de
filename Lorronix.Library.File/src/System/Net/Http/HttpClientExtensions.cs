/*
 * Streams an HTTP download into a caller's stream and turns the byte progress into a percentage.
 * The caller supplies a factory that wraps a callback in an IProgress of byte counts, and the copy
 * reports to that progress.
 */
using FluentResults;
using Microsoft.Extensions.Logging;

// ReSharper disable once CheckNamespace
namespace System.Net.Http;

public static class HttpClientExtensions
{
    private const int BufferSize = 81920;

    /// <summary>
    /// Copies the response body of source into destination, reporting the percentage received when
    /// the server sends a content length.
    /// </summary>
    public static async Task<ResultBase> DownloadAsync(
        this HttpClient client,
        Uri source,
        Stream destination,
        Func<Action<(long, long)>, IProgress<(long, long)>> progressFactory,
        IProgress<float>? progress,
        ILogger logger,
        CancellationToken cancellationToken)
    {
        try
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is streamed instead
            // of buffered in memory.
            using var response = await client.GetAsync(source, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                logger.LogError("Download of {Source} failed with status code {StatusCode}", source, response.StatusCode);
                return Result.Fail($"Download of {source} failed with status code {(int)response.StatusCode}");
            }

            // -1 marks an unknown length, and the callback then reports nothing; e.g. 25,000 of
            // 100,000 bytes reports 25.
            var totalBytes = response.Content.Headers.ContentLength ?? -1L;
            var bytesProgress = progressFactory(value =>
            {
                if (totalBytes > 0)
                {
                    progress?.Report((float)value.Item1 / totalBytes * 100f);
                }
            });

            await using var stream = await response.Content.ReadAsStreamAsync(cancellationToken);
            await stream.CopyToAsync(destination, BufferSize, bytesProgress, cancellationToken);
            return Result.Ok();
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            logger.LogError(e, "Download of {Source} failed", source);
            return Result.Fail(new Error($"Download of {source} failed").CausedBy(e));
        }
    }
}
