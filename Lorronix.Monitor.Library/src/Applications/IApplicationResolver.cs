using Lorronix.Monitor.Library.Applications.Events;

namespace Lorronix.Monitor.Library.Applications;

/// <summary>
///     Defines a resolver for application.
/// </summary>
public interface IApplicationResolver
{
    /// <summary>
    ///     Whether there is a new version of the application to be downloaded.
    /// </summary>
    /// <param name="identifier">The application identifier.</param>
    /// <param name="cancellationToken">The cancellation token used to cancel the task execution.</param>
    Task<(bool, string, ulong, string)> HasToUpdate(string identifier, CancellationToken cancellationToken);

    /// <summary>
    ///     Download the application specified.
    /// </summary>
    /// <param name="identifier">The application identifier.</param>
    /// <param name="filePath">The application full path.</param>
    /// <param name="serverTimestamp">The server timestamp/version of the application.</param>
    /// <param name="progress">The progress used to inform the download progress.</param>
    /// <param name="cancellationToken">The cancellation token used to cancel the task execution.</param>
    /// <returns>The path that points to the application local file downloaded in the cache directory.</returns>
    Task<string> Download(string identifier, string filePath, ulong serverTimestamp, IProgress<float> progress,
        CancellationToken cancellationToken);

    /// <summary>
    ///     Extracts data from the application compressed file.
    /// </summary>
    /// <param name="applicationFilePath">The application file path.</param>
    void Extract(string applicationFilePath);

    /// <summary>
    ///     Returns the absolute path for an application file identified by its identifier.
    /// </summary>
    /// <param name="identifier">The application identifier.</param>
    /// <returns>The application path.</returns>
    string GetAbsolutePath(string identifier);
}
