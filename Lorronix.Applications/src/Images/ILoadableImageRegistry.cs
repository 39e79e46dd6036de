/*
 * Declares a registry keyed by string identifier that stores images by URI and etag, raises events
 * on add and remove, and returns a nullable image from Get.
 */
using System;

namespace Lorronix.Applications.Images
{
    public interface ILoadableImageRegistry
    {
        event EventHandler<LoadableImageEventArgs> OnLoadableImageAdded;
        event EventHandler<LoadableImageEventArgs> OnLoadableImageRemoved;

        void Add(string identifier, Uri uri, string etag);
        void Remove(string identifier);
        ILoadableImage? Get(string identifier);
    }
}
