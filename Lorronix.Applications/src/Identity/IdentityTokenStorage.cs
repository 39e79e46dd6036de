/*
 * Keeps the refresh token under the single settings key "IdentityUserConfiguration", encrypting it
 * on write and decrypting it on read. Read, Write and Delete all use that same key, so they act on
 * one shared stored token.
 */
using Lorronix.Library.File.UserSettings;

namespace Lorronix.Applications.Identity;

internal sealed class IdentityTokenStorage : IIdentityTokenStorage
{
    private readonly IEncryptedUserSettingsService _encryptedUserSettingsService;
    private readonly IUserSettingReaderService _userSettingReaderService;
    private readonly IUserSettingsWriterService _userSettingsWriterService;

    public IdentityTokenStorage(IEncryptedUserSettingsService encryptedUserSettingsService, IUserSettingReaderService userSettingReaderService, IUserSettingsWriterService userSettingsWriterService)
    {
        _encryptedUserSettingsService = encryptedUserSettingsService;
        _userSettingReaderService = userSettingReaderService;
        _userSettingsWriterService = userSettingsWriterService;
    }

    public async Task<string?> Read(CancellationToken cancellationToken)
    {
        var value = await _userSettingReaderService.Read<IdentityUserOptions>("IdentityUserConfiguration", cancellationToken);

        // When no setting is stored the method returns null without decrypting, which the account
        // validator treats as a missing token.
        return value is not null ? _encryptedUserSettingsService.Decrypt(value.RefreshToken) : null;
    }

    public async Task Write(string refreshToken, CancellationToken cancellationToken)
    {
        // A fresh options object holding only the encrypted token is written, so no other stored
        // field carries over.
        await _userSettingsWriterService.Write("IdentityUserConfiguration", new IdentityUserOptions
        {
            RefreshToken = _encryptedUserSettingsService.Encrypt(refreshToken)
        }, cancellationToken);
    }

    public async Task Delete(CancellationToken cancellationToken)
    {
        await _userSettingsWriterService.Delete("IdentityUserConfiguration", cancellationToken);
    }
}
