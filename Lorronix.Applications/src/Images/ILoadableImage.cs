/*
 * An image identified by identifier and etag that loads its bytes from a URI. It raises events
 * when loading starts, completes or fails, exposes its state, lets a load be cancelled, and lets
 * Update change the URI and etag.
 */
namespace Lorronix.Applications.Images;

public interface ILoadableImage
{
    event EventHandler<LoadableImageEventArgs>? OnLoadStarted;

    event EventHandler<LoadableImageEventArgs>? OnLoadCompleted;

    event EventHandler<LoadableImageEventArgs>? OnLoadFailed;

    string Identifier { get; }

    string ETag { get; }

    Uri Uri { get; }

    LoadableImageState State { get; }

    byte[] Bytes { get; }

    Task Load(CancellationToken cancellationToken);

    void TryCancelLoad();

    void Update(Uri uri, string etag);
}
