/*
 * Turns a password and salt into a key of the requested length using PBKDF2 with SHA-512 and
 * 210,000 iterations.
 */
using System.Security.Cryptography;

namespace Lorronix.Content.Encryption;

internal static class KeyDerivation
{
    private static readonly HashAlgorithmName s_hashAlgorithmName = HashAlgorithmName.SHA512;
    private const int Iterations = 210000;
    
    public static byte[] DeriveKey(string password, byte[] salt, int keySize) =>
        Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, s_hashAlgorithmName, keySize);
}
