/*
 * Creates a loadable image from an identifier, an image URI and an etag.
 */
namespace Lorronix.Applications.Images;

public interface ILoadableImageFactory
{
    ILoadableImage Create(string identifier, Uri uri, string etag);
}
