using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace System.IO;

/// <summary>
///   Methods complementing <see cref="Stream"/>.
/// </summary>
public static class StreamExtensions
{
    /// <summary>
    ///   Asynchronously copy the given <see cref="Stream"/> into another.
    /// </summary>
    /// <param name="source">A source <see cref="Stream"/>.</param>
    /// <param name="destination">Destination <see cref="Stream"/>.</param>
    /// <param name="bufferSize">Size of the copy buffer in bytes.</param>
    /// <param name="progress">A callback providing download progress information.</param>
    /// <param name="cancellationToken">An optional <see cref="CancellationToken"/> instance.</param>
    public static Task CopyToAsync(this Stream source, Stream destination, int bufferSize, IProgress<(long, long)>? progress = null, CancellationToken cancellationToken = default)
    {
        if (!source.CanRead)
        {
            throw new ArgumentException("Has to be readable", nameof(source));
        }

        ArgumentNullException.ThrowIfNull(destination, nameof(destination));

        if (!destination.CanWrite)
        {
            throw new ArgumentException("Has to be writable", nameof(destination));
        }

        // Zero passes this check. A zero-length buffer then reads zero bytes, so the copy ends at
        // once with nothing written.
        ArgumentOutOfRangeException.ThrowIfNegative(bufferSize, nameof(bufferSize));

        // The checks run synchronously, so bad arguments throw at the call site rather than inside
        // the returned task.
        return source.InternalCopyToAsync(destination, bufferSize, progress, cancellationToken);
    }

    private static async Task InternalCopyToAsync(this Stream source, Stream destination, int bufferSize, IProgress<(long, long)>? progress = null, CancellationToken cancellationToken = default)
    {
        var buffer = new byte[bufferSize];

        long totalBytesRead = 0;
        // For a non-seekable source the total is reported as -1, so progress consumers must not
        // treat it as a percentage base.
        var totalBytes = source.CanSeek ? source.Length : -1L;

        int bytesRead;
        // Loops until a read returns zero, meaning end of stream. Partial reads are written at
        // their actual length.
        while((bytesRead = await source.ReadAsync(buffer, cancellationToken).ConfigureAwait(false)) != 0)
        {
            await destination.WriteAsync(buffer.AsMemory(0, bytesRead), cancellationToken).ConfigureAwait(false);

            totalBytesRead += bytesRead;

            // Reports cumulative values after every chunk, e.g. (8192, 20000), then (16384,
            // 20000), then (20000, 20000).
            progress?.Report((totalBytesRead, totalBytes));
        }
    }
}
