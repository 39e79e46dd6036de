/*
 * Takes a base address in Initialize, then offers async update checks, size and download-path
 * queries, a download that reports float progress, and an install from a file path.
 */
namespace Lorronix.Applications.Updates
{
    public interface IApplicationUpdater
    {
        void Initialize(Uri baseAddress);
        Task<bool> CheckForUpdates(CancellationToken cancellationToken);
        Task<long?> GetUpdateSize(CancellationToken cancellationToken);
        Task<string?> GetDownloadPath(CancellationToken cancellationToken);
        /// <summary>
        /// Returns a nullable string, so callers must handle a null result before passing a path to
        /// Install.
        /// </summary>
        Task<string?> Download(IProgress<float> progress, CancellationToken cancellationToken);
        Task<bool> Install(string filePath);
    }
}
