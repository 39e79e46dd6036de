using Microsoft.Extensions.DependencyInjection.Extensions;
using Lorronix.Metadata;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Provides extension methods for registering metadata related services on <see cref="IServiceCollection"/>.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers metadata related services on specified <see cref="IServiceCollection"/>.
    /// </summary>
    /// <param name="services">The <see cref="IServiceCollection"/> to register services to.</param>
    public static void AddMetadataSerialization(this IServiceCollection services)
    {
        // TryAddSingleton registers the instance only when no IMetadataSerializer is registered
        // yet, so calling this twice or after a custom registration keeps the earlier one. The
        // serializer is built eagerly here.
        services.TryAddSingleton(DefaultMetadataSerializerFactory.Create());
    }
}
