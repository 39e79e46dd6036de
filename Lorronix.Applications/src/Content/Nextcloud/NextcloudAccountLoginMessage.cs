/*
 * Carries the login address that the account validator sends through the messenger.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Content.Nextcloud;

[ExcludeFromCodeCoverage]
public class NextcloudAccountLoginMessage(Uri uri)
{
    public Uri Uri { get; } = uri;
}
