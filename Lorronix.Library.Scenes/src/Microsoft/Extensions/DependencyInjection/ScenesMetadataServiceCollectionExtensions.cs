/*
 * Registers the scene metadata reader and the thumbnail resolver as singletons through separate
 * methods; resolving either one needs IFileSystem and IMetadataSerializer registered in the same
 * collection.
 */
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Library.Scenes.Metadata;
using Lorronix.Library.Scenes.Services;

namespace Microsoft.Extensions.DependencyInjection;

public static class ScenesMetadataServiceCollectionExtensions
{
	public static void AddScenesMetadata(this IServiceCollection services)
	{
		services.AddSingleton<ISceneMetadataReaderService, SceneMetadataReaderService>();
	}

	public static void AddScenesThumbnailResolver(this IServiceCollection services)
	{
		services.AddSingleton<ISceneThumbnailResolver, SceneThumbnailResolver>();
	}
}
