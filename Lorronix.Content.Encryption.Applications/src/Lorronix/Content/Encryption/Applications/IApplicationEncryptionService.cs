/*
 * Defines the contract for writing, checking, reading metadata from and decrypting the application
 * container format. Callers pass the streams and the password.
 */
using FluentResults;
using Lorronix.Metadata.Applications;

namespace Lorronix.Content.Encryption.Applications;

public interface IApplicationEncryptionService
{
    byte[] MagicNumbers { get; }
    int Version { get; }

    Task<Result<ApplicationMetadata>> ReadMetadata(Stream encryptedStream, CancellationToken cancellationToken);

    /// <summary>
    /// Returns the first failing header check, or success once the magic, version, length and
    /// metadata are all read and accepted.
    /// </summary>
    Task<ResultBase> Validate(Stream encryptedStream, CancellationToken cancellationToken);

    Task<ResultBase> Encrypt(Stream source, string password, Stream destination, CancellationToken cancellationToken);

    Task<ResultBase> Decrypt(Stream source, string password, Stream destination, CancellationToken cancellationToken);
}
