/*
 * Compresses and decompresses byte arrays with GZip, using in-memory streams on both sides.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Networking.Serialization;

public static class CompressionUtils
{
    public static byte[] Compress(byte[] data)
    {
        using MemoryStream compressedStream = new MemoryStream();

        // The GZip stream must be disposed before the result is read, because disposal writes the
        // final block and footer. Disposal also closes compressedStream, and ToArray can still
        // read a closed MemoryStream.
        using (GZipStream gzipStream = new GZipStream(compressedStream, CompressionMode.Compress))
        using (MemoryStream uncompressed = new MemoryStream(data))
            uncompressed.CopyTo(gzipStream);

        return compressedStream.ToArray();
    }

    public static byte[] Decompress(byte[] compressed)
    {
        using MemoryStream source = new MemoryStream(compressed);
        using GZipStream gzip = new GZipStream(source, CompressionMode.Decompress);
        using MemoryStream destination = new MemoryStream();
        gzip.CopyTo(destination);

        return destination.ToArray();
    }
}
