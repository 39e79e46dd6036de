/*
 * Two-way string transform for user setting values: encrypt and decrypt.
 */
namespace Lorronix.Library.File.UserSettings;

public interface IEncryptedUserSettingsService
{
    String Encrypt(String value);
    String Decrypt(String value);
}
