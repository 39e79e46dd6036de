/*
 * Encrypts and decrypts byte arrays with AES-GCM under a 32-byte key derived from a password.
 * Encrypt draws a fresh random salt and nonce, derives the key through KeyDerivation, and packs
 * salt, nonce, tag and ciphertext, in that order, into one array. Decrypt reads the same offsets
 * back out, derives the key again from the stored salt, and checks the tag while decrypting.
 * Exceptions thrown inside either method are returned as a failed Result instead of propagating.
 */
using System.Security.Cryptography;
using Lorronix.Content.Encryption;
using FluentResults;

namespace Lorronix.Content.Encryption;

public class AesGcmEncryptionService : IEncryptionService
{
    /// <summary>
    /// AES-256 key length in bytes, passed to PBKDF2 as the requested output size.
    /// </summary>
    private const int KeySize = 32;
    
    public Result<byte[]> Encrypt(byte[] data, string password)
    {
        try
        {
            var salt = RandomNumberGenerator.GetBytes(AesGcmConstants.SaltSize);

            var key = KeyDerivation.DeriveKey(password, salt, KeySize);
            var nonce = RandomNumberGenerator.GetBytes(AesGcmConstants.NonceSize);
            // GCM adds no padding, so the ciphertext is exactly as long as the input.
            var cipherText = new byte[data.Length];
            var tag = new byte[AesGcmConstants.TagSize];

            InternalEncrypt(key, nonce, data, cipherText, tag);

            // Layout example: a 100-byte input gives 16 + 12 + 16 + 100 = 144 bytes.
            var resultData = new byte[salt.Length + nonce.Length + tag.Length + cipherText.Length];
            Buffer.BlockCopy(salt, 0, resultData, 0, salt.Length);
            Buffer.BlockCopy(nonce, 0, resultData, salt.Length, nonce.Length);
            Buffer.BlockCopy(tag, 0, resultData, salt.Length + nonce.Length, tag.Length);
            Buffer.BlockCopy(cipherText, 0, resultData, salt.Length + nonce.Length + tag.Length, cipherText.Length);

            return Result.Ok(resultData);
        }
        catch (Exception ex)
        {
            return Result.Fail(new Error("Encryption error")
                .CausedBy(ex));
        }
    }
    
    
    /// <summary>
    /// Protected virtual, so a subclass can override the cipher step; it writes into cipherText and
    /// tag in place.
    /// </summary>
    protected virtual void InternalEncrypt(byte[] key, byte[] nonce, byte[] plainTextBytes, byte[] cipherText, byte[] tag)
    {
        using var aesGcm = new AesGcm(key, AesGcmConstants.TagSize);
        aesGcm.Encrypt(nonce, plainTextBytes, cipherText, tag);
    }

    public Result<byte[]> Decrypt(byte[] encryptedData, string password)
    {
        try
        {
            var salt = new byte[AesGcmConstants.SaltSize];
            var nonce = new byte[AesGcmConstants.NonceSize];

            var tag = new byte[AesGcmConstants.TagSize];

            Buffer.BlockCopy(encryptedData, 0, salt, 0, AesGcmConstants.SaltSize);
            Buffer.BlockCopy(encryptedData, AesGcmConstants.SaltSize, nonce, 0, AesGcmConstants.NonceSize);
            Buffer.BlockCopy(
                encryptedData,
                AesGcmConstants.SaltSize + AesGcmConstants.NonceSize,
                tag,
                0,
                AesGcmConstants.TagSize);

            // Input shorter than the 44-byte header throws in the copies above and comes back as a
            // failed Result; exactly 44 bytes yields an empty plaintext.
            int encryptedSize = encryptedData.Length - AesGcmConstants.SaltSize - AesGcmConstants
                .NonceSize - AesGcmConstants.TagSize;
            var encryptedBytes = new byte[encryptedSize];
            Buffer.BlockCopy(
                encryptedData,
                AesGcmConstants.SaltSize + AesGcmConstants.NonceSize + AesGcmConstants.TagSize,
                encryptedBytes,
                0,
                encryptedSize);

            var key = KeyDerivation.DeriveKey(password, salt, KeySize);

            var decryptedBytes = new byte[encryptedSize];
            using (var aesGcm = new AesGcm(key, AesGcmConstants.TagSize))
            {
                // Throws when the tag does not verify, as with a wrong password or altered bytes,
                // which surfaces as a failed Result.
                aesGcm.Decrypt(nonce, encryptedBytes, tag, decryptedBytes);

                return Result.Ok(decryptedBytes);
            }
        }
        catch (Exception ex)
        {
            return Result.Fail(new Error("Decryption error")
                .CausedBy(ex));
        }
    }
}
