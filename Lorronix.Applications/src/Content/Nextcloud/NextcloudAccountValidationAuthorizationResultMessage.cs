using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Content.Nextcloud;

/// <summary>
/// Sent after every sign-in attempt, including failed ones, so listeners see each retry.
/// </summary>
[ExcludeFromCodeCoverage]
public class NextcloudAccountValidationAuthorizationResultMessage(bool authorized)
{
    /// <summary>
    /// Returns a value indicating whether the authorization attempt was successful.
    /// </summary>
    public bool Authorized { get; } = authorized;
}
