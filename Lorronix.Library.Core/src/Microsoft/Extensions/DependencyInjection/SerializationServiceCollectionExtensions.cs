/*
 * Registers the serialization services as singletons built from the application's
 * JsonSerializerOptions.
 */
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Lorronix.Library.Serialization;
using Lorronix.Library.Serialization.Json;

// ReSharper disable once CheckNamespace
namespace Microsoft.Extensions.DependencyInjection;

public static class SerializationServiceCollectionExtensions
{
    /// <summary>Registers <see cref="ISerializationService" /> and <see cref="ISystemTextJsonSerializer" />.</summary>
    public static IServiceCollection AddSerialization(this IServiceCollection services)
    {
        // Makes IOptions<JsonSerializerOptions> resolvable even when nothing configured it.
        services.AddOptions();
        // TryAdd keeps any registration made earlier, so a caller's own registration wins.
        services.TryAddSingleton<ISerializationService, SerializationService>();
        // Creates a second SystemTextJsonSerializer instance, separate from the one held inside
        // SerializationService.
        services.TryAddSingleton<ISystemTextJsonSerializer>(serviceProvider =>
            new SystemTextJsonSerializer(serviceProvider.GetRequiredService<IOptions<JsonSerializerOptions>>().Value));
        return services;
    }
}
