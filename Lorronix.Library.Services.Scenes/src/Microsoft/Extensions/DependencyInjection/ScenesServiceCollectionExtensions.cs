/*
 * Extension methods that register the scene native-assembly processor and the scene validation
 * service in a service collection. Each is registered as a singleton, so one instance is shared
 * per provider.
 */
using Microsoft.Extensions.DependencyInjection;

using Lorronix.Library.Services.Scenes.NativeAssemblies;
using Lorronix.Library.Services.Scenes.Validation;

// ReSharper disable once CheckNamespace

namespace Microsoft.Extensions.DependencyInjection;

public static class ScenesServiceCollectionExtensions
{
    public static void AddScenesNativeAssemblies(this IServiceCollection services)
    {
        services.AddSingleton<IScenesNativeAssembliesProcessor, ScenesNativeAssembliesProcessor>();
    }

    public static void AddScenesValidation(this IServiceCollection services)
    {
        services.AddSingleton<IScenesValidationService, ScenesValidationService>();
    }
}
