/*
 * Tells whether the current version's changelog was already shown, and shows it.
 */
namespace Lorronix.Applications.Changelog;

public interface IChangelogService
{
    bool ChangelogShownForCurrentVersion();

    Task ShowChangelog(CancellationToken cancellationToken);
}
