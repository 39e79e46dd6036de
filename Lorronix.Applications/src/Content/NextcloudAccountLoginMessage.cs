/*
 * Immutable message carrying the Uri for a Nextcloud account login, set at construction.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Content;

[ExcludeFromCodeCoverage]
public class NextcloudAccountLoginMessage
{
    public Uri Uri { get; }

    public NextcloudAccountLoginMessage(Uri uri)
    {
        Uri = uri;
    }
}
