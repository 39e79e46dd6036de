/*
 * Adds the application container encryption service to dependency injection.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Lorronix.Content.Encryption.Applications;

namespace Microsoft.Extensions.DependencyInjection;

public static class ApplicationContentEncryptionServiceCollectionExtensions
{
    public static void AddApplicationsContentEncryption(this IServiceCollection services)
    {
        // Registers one shared instance, and does nothing if an implementation is already
        // registered.
        services.TryAddSingleton<IApplicationEncryptionService, AesGcmApplicationEncryptionService>();
    }
}
