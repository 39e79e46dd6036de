/*
 * Contract for password-based encryption of byte arrays, reporting failures through Result values.
 */
using FluentResults;

namespace Lorronix.Content.Encryption;

public interface IEncryptionService
{
    public Result<byte[]> Encrypt(byte[] data, string password);
    public Result<byte[]> Decrypt(byte[] encryptedData, string password);
}
