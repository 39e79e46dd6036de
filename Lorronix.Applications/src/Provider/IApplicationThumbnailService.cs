/*
 * Offers cancellable async operations that resolve thumbnails for one or many applications and
 * remove one application's cached thumbnail.
 */
namespace Lorronix.Applications.Provider
{
    public interface IApplicationThumbnailService
    {
        Task RemoveThumbnailCache(ApplicationData application, CancellationToken cancellationToken);
        Task ResolveThumbnail(ApplicationData application, CancellationToken cancellationToken);
        Task ResolveThumbnails(IEnumerable<ApplicationData> applications, CancellationToken cancellationToken);
    }
}
