/*
 * Registers the metadata reader and the entry-point resolver as singletons. TryAddSingleton keeps
 * any existing registration for the interface, so repeated calls change nothing. IFileSystem and
 * IMetadataSerializer must be registered elsewhere before either service can be resolved.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Lorronix.Library.Applications.Metadata;
using Lorronix.Library.Applications.Services;

namespace Microsoft.Extensions.DependencyInjection;

public static class ApplicationsMetadataServiceCollectionExtensions
{
    public static void AddApplicationsMetadata(this IServiceCollection services)
    {
        services.TryAddSingleton<IApplicationMetadataReaderService, ApplicationMetadataReaderService>();
    }

    public static void AddApplicationsEntryPointResolver(this IServiceCollection services)
    {
        services.TryAddSingleton<IApplicationEntryPointResolver, ApplicationEntryPointResolver>();
    }
}
