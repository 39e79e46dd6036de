/*
 * Byte lengths of the salt, nonce and tag in the encrypted layout.
 */
namespace Lorronix.Content.Encryption;

public static class AesGcmConstants
{
    public const int SaltSize = 16;
    public const int NonceSize = 12; 
    public const int TagSize = 16;
}
