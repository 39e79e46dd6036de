/*
 * Converts settings strings to Base64 text protected by Windows DPAPI for the current user, and
 * back. Text is encoded as UTF-16, protected without extra entropy, then Base64-encoded;
 * decrypting reverses each step.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using Lorronix.Library.File.UserSettings;

namespace Lorronix.Applications.Wpf.UserSettings;

internal sealed class EncryptedUserSettingsService : IEncryptedUserSettingsService
{
    /// <summary>
    /// Encrypts a user settings entry value
    /// </summary>
    public string Encrypt(
        string value)
        => Encrypt(value, null);

    public string Decrypt(
        string value)
        => Decrypt(value, null);

    [SupportedOSPlatform("windows")]
    private static string Encrypt(
        string value,
        byte[]? entropy)
    {
        var valueBytes = Encoding.Unicode.GetBytes(value);
        // For example, "ab" becomes four UTF-16 bytes before protection.
        var protectedBytes = ProtectedData.Protect(valueBytes, entropy, DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(protectedBytes);
    }

    [SupportedOSPlatform("windows")]
    private static string Decrypt(
        string value,
        byte[]? entropy)
    {
        // Non-Base64 input throws FormatException; data protected under another user account makes
        // Unprotect throw CryptographicException.
        var protectedBytes = Convert.FromBase64String(value);
        var unprotectedBytes = ProtectedData.Unprotect(protectedBytes, entropy, DataProtectionScope.CurrentUser);
        return Encoding.Unicode.GetString(unprotectedBytes);
    }
}
