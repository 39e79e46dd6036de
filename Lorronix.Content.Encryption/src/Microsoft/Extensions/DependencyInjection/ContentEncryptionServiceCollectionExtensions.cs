/*
 * Registers AesGcmEncryptionService as the singleton IEncryptionService; TryAdd leaves any earlier
 * IEncryptionService registration in place.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Lorronix.Content.Encryption;

namespace Microsoft.Extensions.DependencyInjection;

public static class ContentEncryptionServiceCollectionExtensions
{
    public static void AddContentEncryption(this IServiceCollection services)
    {
        services.TryAddSingleton<IEncryptionService, AesGcmEncryptionService>();
    }
}
