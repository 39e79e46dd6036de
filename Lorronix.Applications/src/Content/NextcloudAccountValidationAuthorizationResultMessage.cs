/*
 * Immutable message carrying the CloudContentAuthorizationResult of a Nextcloud account
 * validation. The result is set once in the constructor and is exposed read-only.
 */
using System.Diagnostics.CodeAnalysis;
using Lorronix.Library.Content;

namespace Lorronix.Applications.Content;

[ExcludeFromCodeCoverage]
public class NextcloudAccountValidationAuthorizationResultMessage
{
    public CloudContentAuthorizationResult AuthorizationResult { get; }

    public NextcloudAccountValidationAuthorizationResultMessage(CloudContentAuthorizationResult authorizationResult)
    {
        AuthorizationResult = authorizationResult;
    }
}
