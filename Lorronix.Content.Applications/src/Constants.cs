/*
 * Shared string constants: application package extensions, metadata file paths inside packages,
 * and the name of the content HTTP client.
 */
namespace Lorronix.Content.Applications;

public static class Constants
{
    public const string ApplicationExtension = ".virooapp";
    public const string AndroidApplicationExtension = ".apk";
    public const string AndroidApplicationMetadataFileName = "assets/Lorronix/metadata.yml";
    /// <summary>
    /// The old-format metadata file name has no folder prefix, unlike the Android path.
    /// </summary>
    public const string ApplicationOldExtension = ".zip";
    public const string ApplicationOldMetadataFileName = "metadata.yml";
    public const string ContentHttpClientName = "ContentHttpClient";
}
