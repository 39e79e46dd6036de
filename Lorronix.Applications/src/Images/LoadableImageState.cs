/*
 * Names three load stages for an image: not loaded, loading, loaded.
 */
namespace Lorronix.Applications.Images;

public enum LoadableImageState
{
    NotLoaded,
    Loading,
    Loaded
}
