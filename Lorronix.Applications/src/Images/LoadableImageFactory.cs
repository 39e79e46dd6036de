/*
 * Builds LoadableImage instances for the registry. It resolves IFileDownloader from the container
 * on every Create call, so the registered lifetime decides whether images share one downloader.
 */
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Library.File.Files;

namespace Lorronix.Applications.Images;

internal sealed class LoadableImageFactory : ILoadableImageFactory
{
    private readonly IServiceProvider _serviceProvider;

    public LoadableImageFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public ILoadableImage Create(string identifier, Uri uri, string etag)
    {
        return new LoadableImage(
            _serviceProvider.GetRequiredService<IFileDownloader>(), identifier, uri, etag);
    }
}
