/*
 * Fetches the changelog text for a given culture asynchronously.
 */
using System.Globalization;

namespace Lorronix.Applications.Changelog;

public interface IChangelogContentProvider
{
    Task<string> GetChangelogContent(CultureInfo cultureInfo, CancellationToken cancellationToken);
}
