/*
 * Carries the image whose state changed to handlers of image and registry events.
 */
namespace Lorronix.Applications.Images;

public class LoadableImageEventArgs : EventArgs
{
    public ILoadableImage LoadableImage { get; }

    public LoadableImageEventArgs(ILoadableImage loadableImage)
    {
        LoadableImage = loadableImage;
    }
}
