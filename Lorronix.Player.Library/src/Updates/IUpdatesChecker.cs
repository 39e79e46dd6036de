/*
 * Checks whether an update is needed, downloads it with progress reporting, then installs it from
 * a path.
 */
namespace Lorronix.Player.Library.Updates
{
    public interface IUpdatesChecker
    {
        bool Enabled { get; }

        Task<bool> HasToUpdate(CancellationToken cancellationToken);

        Task<string> Download(IProgress<float> progress, CancellationToken cancellationToken);

        bool Install(string filePath);
    }
}
