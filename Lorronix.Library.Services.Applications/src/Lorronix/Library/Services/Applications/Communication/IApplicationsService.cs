namespace Lorronix.Library.Services.Applications.Communication
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Service that keeps the local applications map in step with installed files.
    /// </summary>
    public interface IApplicationsService
    {
        /// <summary>
        /// Synchronizes applications
        /// </summary>
        /// <param name="applicationIdentifier">application identifier</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>task</returns>
        Task Sync(string applicationIdentifier, CancellationToken cancellationToken);
    }
}
