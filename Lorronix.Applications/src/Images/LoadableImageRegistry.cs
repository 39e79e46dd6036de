/*
 * Keeps a list of loadable images that are looked up by identifier and raises events when images
 * are added or removed. Add creates each image through the factory, Get returns the first ordinal
 * match, and Remove cancels a running load before dropping the image.
 */
namespace Lorronix.Applications.Images;

internal sealed class LoadableImageRegistry : ILoadableImageRegistry
{
    public event EventHandler<LoadableImageEventArgs>? OnLoadableImageAdded;
    public event EventHandler<LoadableImageEventArgs>? OnLoadableImageRemoved;

    private readonly List<ILoadableImage> _images = [];

    private readonly ILoadableImageFactory _loadableImageFactory;

    public LoadableImageRegistry(ILoadableImageFactory loadableImageFactory)
    {
        _loadableImageFactory = loadableImageFactory;
    }

    public void Add(string identifier, Uri uri, string etag)
    {
        ILoadableImage loadableImage = _loadableImageFactory.Create(identifier, uri, etag);

        // There is no duplicate check. Adding the same identifier twice keeps both images, and Get
        // and Remove only ever reach the first of them.
        _images.Add(loadableImage);
        OnLoadableImageAdded?.Invoke(this, new LoadableImageEventArgs(loadableImage));
    }

    public void Remove(string identifier)
    {
        ILoadableImage? image = Get(identifier);

        if(image is not null)
        {
            // Stops a download in progress for an image that is about to leave the registry.
            image.TryCancelLoad();

            // If Get finds nothing, nothing happens and no removed event is raised.
            _images.Remove(image);
            OnLoadableImageRemoved?.Invoke(this, new LoadableImageEventArgs(image));
        }
    }

    public ILoadableImage? Get(string identifier)
    {
        return _images.FirstOrDefault(i => i.Identifier.Equals(identifier, StringComparison.Ordinal));
    }
}
