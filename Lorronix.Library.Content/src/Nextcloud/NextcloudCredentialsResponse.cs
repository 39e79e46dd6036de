using System.Text.Json.Serialization;

namespace Lorronix.Library.Content.Nextcloud;

/// <summary>
/// Defines a response for a request to the credentials endpoint.
/// </summary>
public class NextcloudCredentialsResponse
{
    /// <summary>
    /// Gets the name of the account.
    /// </summary>
    public string LoginName { get; }

    /// <summary>
    /// Gets the app password that is associated with the account.
    /// </summary>
    public string AppPassword { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="NextcloudCredentialsResponse"/> class.
    /// </summary>
    /// <param name="loginName">The name of the account.</param>
    /// <param name="appPassword">The app password that is associated with the account.</param>

    [JsonConstructor]
    public NextcloudCredentialsResponse(string loginName, string appPassword)
    {
        // Values are stored exactly as deserialized. JSON properties are matched to these
        // constructor parameters by name, so renaming a parameter changes which field binds.
        LoginName = loginName;
        AppPassword = appPassword;
    }
}
