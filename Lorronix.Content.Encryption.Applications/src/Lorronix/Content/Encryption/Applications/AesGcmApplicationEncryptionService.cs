/*
 * Reads and writes an encrypted application container. The layout is: the magic bytes, a 4-byte
 * version, a 4-byte metadata length, the serialized metadata as UTF-8, and then repeated pairs of
 * a 4-byte chunk index and an encrypted chunk. Encrypt gets the metadata from the injected reader,
 * writes the header and then encrypts the source in ChunkSize pieces through the injected
 * encryption service. Validate, ReadMetadata and Decrypt each read the header fields in that same
 * order from the stream's current position, so the stream must start at the first magic byte.
 * Integers go through BitConverter, so they use the machine's byte order.
 */
using FluentResults;
using Lorronix.Library.Applications.Metadata;
using Lorronix.Metadata;
using Lorronix.Metadata.Applications;

namespace Lorronix.Content.Encryption.Applications;

/// <summary>
/// Registered as a singleton, and it keeps no per-call state: each call allocates its own buffers.
/// </summary>
internal sealed class AesGcmApplicationEncryptionService(
    IApplicationMetadataReaderService applicationMetadataReaderService,
    IEncryptionService encryptionService,
    IMetadataSerializer metadataSerializer)
    : IApplicationEncryptionService
{
    /// <summary>
    /// Plaintext bytes per chunk, which is 100 × 1024 × 1024. Encrypt allocates a buffer of this
    /// size on every call.
    /// </summary>
    private const int ChunkSize = 104857600;

    /// <summary>
    /// The 12 UTF-8 bytes of the literal. Encrypt writes them first and ReadAndValidateMagicNumbers
    /// compares them byte for byte.
    /// </summary>
    public byte[] MagicNumbers { get; } = "LORRONIX_APP"u8.ToArray();

    /// <summary>
    /// Written as a 4-byte int after the magic bytes and compared for exact equality in
    /// ReadAndValidateVersion.
    /// </summary>
    public int Version { get; } = 1;

    public async Task<Result<ApplicationMetadata>> ReadMetadata(
        Stream encryptedStream,
        CancellationToken cancellationToken)
    {
        try
        {
            // The magic and version bytes are consumed only to move the stream to the length
            // field; their values are not compared here.
            var magicNumbersBytes = new byte[MagicNumbers.Length];
            await encryptedStream.ReadAsync(magicNumbersBytes.AsMemory(0, MagicNumbers.Length), cancellationToken);

            var versionBytes = new byte[4];
            await encryptedStream.ReadAsync(versionBytes.AsMemory(0, 4), cancellationToken);

            var applicationMetadataLengthBytes = new byte[4];
            await encryptedStream.ReadAsync(applicationMetadataLengthBytes.AsMemory(0, 4), cancellationToken);
            var applicationMetadataLength = BitConverter.ToInt32(applicationMetadataLengthBytes);

            var applicationMetadataBytes = await ReadApplicationMetadataBytes(
                encryptedStream,
                applicationMetadataLength,
                cancellationToken);

            await using var applicationMetadataStream = new MemoryStream(applicationMetadataBytes);
            // Any exception from the reads or the serializer becomes a failed result with the
            // exception as its cause.
            return metadataSerializer.Deserialize<ApplicationMetadata>(applicationMetadataStream);
        }
        catch (Exception exception)
        {
            return new Error("Application metadata read error").CausedBy(exception);
        }
    }

    public async Task<ResultBase> Validate(Stream encryptedStream, CancellationToken cancellationToken)
    {
        try
        {
            // Each step reads the next header field, so the order of these four checks must match
            // the layout that Encrypt writes.
            var magicNumbersResult = await ReadAndValidateMagicNumbers(encryptedStream, cancellationToken);
            if (magicNumbersResult.IsFailed)
            {
                return magicNumbersResult;
            }

            var versionResult =
                await ReadAndValidateVersion(encryptedStream, cancellationToken);
            if (versionResult.IsFailed)
            {
                return versionResult;
            }

            var applicationMetadataLengthResult =
                await ReadAndValidateApplicationMetadataLength(encryptedStream, cancellationToken);
            if (applicationMetadataLengthResult.IsFailed)
            {
                return applicationMetadataLengthResult;
            }

            // The length has already been checked to be positive, so this step only has to read
            // and deserialize the metadata.
            var applicationMetadataResult = await ReadAndValidateApplicationMetadata(
                encryptedStream,
                applicationMetadataLengthResult.Value,
                cancellationToken);
            if (applicationMetadataResult.IsFailed)
            {
                return applicationMetadataResult;
            }

            return Result.Ok();
        }
        catch (Exception exception)
        {
            return Result.Fail(new Error("Validation error").CausedBy(exception));
        }
    }

    public async Task<ResultBase> Encrypt(
        Stream source,
        string password,
        Stream destination,
        CancellationToken cancellationToken)
    {
        try
        {
            // Metadata is read from source before the chunk loop, which then reads from wherever
            // source is left positioned.
            var applicationMetadataResult = applicationMetadataReaderService.Read(source);
            if (applicationMetadataResult.IsFailed)
            {
                return Result.Fail(applicationMetadataResult.Errors);
            }

            var applicationMetadataSerialized =
                metadataSerializer.Serialize(applicationMetadataResult.Value);

            await destination.WriteAsync(MagicNumbers, cancellationToken);
            await destination.WriteAsync(
                BitConverter.GetBytes(Version).AsMemory(0, 4),
                cancellationToken);

            // The length prefix is the UTF-8 byte count, not the string length, so multibyte
            // characters are counted correctly.
            var applicationMetadataBytes = System.Text.Encoding.UTF8.GetBytes(applicationMetadataSerialized);
            await destination.WriteAsync(
                BitConverter.GetBytes(applicationMetadataBytes.Length).AsMemory(0, 4),
                cancellationToken);
            await destination.WriteAsync(applicationMetadataBytes, cancellationToken);

            var buffer = new byte[ChunkSize];
            var chunkIndex = 0;

            // With throwOnEndOfStream false, a short final read returns what is left and a read at
            // the end returns 0, which ends the loop. For example, a 250 MiB source gives chunks
            // of 100, 100 and 50 MiB with indices 0, 1 and 2.
            while (await source.ReadAtLeastAsync(buffer.AsMemory(0, buffer.Length), buffer.Length, false, cancellationToken) is { } bytesRead and > 0)
            {
                // ToArray copies the filled part of the buffer, so the reused buffer can be
                // overwritten on the next pass.
                var encryptionResult = encryptionService.Encrypt(
                    buffer.AsSpan(0, bytesRead).ToArray(),
                    password);

                if (encryptionResult.IsFailed)
                {
                    // Bytes already written to destination stay there when a chunk fails.
                    return encryptionResult;
                }

                await destination.WriteAsync(
                    BitConverter.GetBytes(chunkIndex).AsMemory(0, 4),
                    cancellationToken);

                await destination.WriteAsync(
                    encryptionResult.Value.AsMemory(),
                    cancellationToken);

                chunkIndex++;
            }

            return Result.Ok();
        }
        catch (Exception exception)
        {
            return Result.Fail(new Error("Application encryption error").CausedBy(exception));
        }
    }

    public async Task<ResultBase> Decrypt(
        Stream source,
        string password,
        Stream destination,
        CancellationToken cancellationToken)
    {
        try
        {
            var magicNumbersBytes = new byte[MagicNumbers.Length];
            await source.ReadAsync(magicNumbersBytes.AsMemory(0, MagicNumbers.Length), cancellationToken);

            var versionBytes = new byte[4];
            await source.ReadAsync(versionBytes.AsMemory(0, 4), cancellationToken);

            var applicationMetadataLengthBytes = new byte[4];
            await source.ReadAsync(applicationMetadataLengthBytes.AsMemory(0, 4), cancellationToken);
            var applicationMetadataLength = BitConverter.ToInt32(applicationMetadataLengthBytes);

            var applicationMetadataBytes = await ReadApplicationMetadataBytes(
                source,
                applicationMetadataLength,
                cancellationToken);

            // Position and Length require a seekable source.
            while (source.Position < source.Length)
            {
                var chunkIndexBytes = new byte[4];
                // This consumes the chunk index so the next read starts at the encrypted bytes;
                // the index is not compared with the chunk's position.
                await source.ReadAsync(chunkIndexBytes.AsMemory(0, 4), cancellationToken);

                // The read window is ChunkSize + 44 bytes. Chunk boundaries therefore line up only
                // when every encrypted full chunk is exactly that long, and only the last chunk
                // may be shorter.
                var data = new byte[ChunkSize + 44];
                var bytesReadChunk = await source.ReadAtLeastAsync(data.AsMemory(0, data.Length), data.Length, false, cancellationToken);

                var decryptedResult = encryptionService.Decrypt(data.AsSpan(0, bytesReadChunk).ToArray(), password);
                if (decryptedResult.IsFailed)
                {
                    return decryptedResult;
                }

                await destination.WriteAsync(decryptedResult.Value.AsMemory(), cancellationToken);
            }

            return Result.Ok();
        }
        catch (Exception exception)
        {
            return Result.Fail(new Error("Application decryption error").CausedBy(exception));
        }
    }

    private async Task<ResultBase> ReadAndValidateMagicNumbers(
        Stream encryptedStream,
        CancellationToken cancellationToken)
    {
        var magicNumbersBytes = new byte[MagicNumbers.Length];
        await encryptedStream.ReadAsync(magicNumbersBytes.AsMemory(0, MagicNumbers.Length), cancellationToken);

        // A short read leaves zero bytes in the tail of the array, and those fail this comparison.
        if (!magicNumbersBytes.AsSpan().SequenceEqual(MagicNumbers))
        {
            return Result.Fail("Invalid magic numbers");
        }

        return Result.Ok();
    }

    private async Task<ResultBase> ReadAndValidateVersion(
        Stream encryptedStream,
        CancellationToken cancellationToken)
    {
        var versionBytes = new byte[4];
        await encryptedStream.ReadAsync(versionBytes.AsMemory(0, 4), cancellationToken);

        return BitConverter.ToInt32(versionBytes) == Version
            ? Result.Ok()
            : Result.Fail("Invalid version");
    }

    private static async Task<Result<int>> ReadAndValidateApplicationMetadataLength(
        Stream encryptedStream,
        CancellationToken cancellationToken)
    {
        var applicationMetadataLengthBytes = new byte[4];
        await encryptedStream.ReadAsync(applicationMetadataLengthBytes.AsMemory(0, 4), cancellationToken);
        var applicationMetadataLength = BitConverter.ToInt32(applicationMetadataLengthBytes);

        // Zero and negative lengths are rejected here, before any metadata bytes are read.
        return applicationMetadataLength > 0
            ? Result.Ok(applicationMetadataLength)
            : Result.Fail<int>("Invalid application metadata length");
    }

    private async Task<Result<ApplicationMetadata>> ReadAndValidateApplicationMetadata(
        Stream encryptedStream,
        int applicationMetadataLength,
        CancellationToken cancellationToken)
    {
        var applicationMetadataBytes = await ReadApplicationMetadataBytes(
            encryptedStream,
            applicationMetadataLength,
            cancellationToken);

        await using var applicationMetadataStream = new MemoryStream(applicationMetadataBytes);
        // Deserialization errors are turned into a failed result here rather than reaching
        // Validate's catch, and a null result also fails.
        try
        {
            var applicationMetadata = metadataSerializer.Deserialize<ApplicationMetadata>(applicationMetadataStream);
            return applicationMetadata is not null
                ? Result.Ok<ApplicationMetadata>(applicationMetadata)
                : Result.Fail<ApplicationMetadata>("Invalid application metadata");
        }
        catch (Exception exception)
        {
            return Result.Fail<ApplicationMetadata>(new Error("Invalid application metadata").CausedBy(exception));
        }
    }

    private static async Task<byte[]> ReadApplicationMetadataBytes(
        Stream stream,
        int length,
        CancellationToken cancellationToken)
    {
        // Throws rather than returning a failure, and callers rely on their catch blocks. The
        // bound against the remaining bytes is checked only when the stream can seek.
        if (length < 0 || (stream.CanSeek && length > stream.Length - stream.Position))
        {
            throw new InvalidDataException("Invalid application metadata length");
        }

        using var metadataBytes = new MemoryStream();
        // Reads in blocks of at most 81920 bytes. For example, a length of 200000 reads 81920,
        // 81920 and then 36160 bytes. A length of 0 gives an empty buffer and skips the loop,
        // returning an empty array.
        var buffer = new byte[Math.Min(length, 81920)];
        // If the stream ends early, the loop stops and the returned array is shorter than length.
        while (metadataBytes.Length < length
               && await stream.ReadAsync(
                   buffer.AsMemory(0, (int)Math.Min(buffer.Length, length - metadataBytes.Length)),
                   cancellationToken) is { } bytesRead and > 0)
        {
            metadataBytes.Write(buffer, 0, bytesRead);
        }

        return metadataBytes.ToArray();
    }
}
