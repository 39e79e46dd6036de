/*
 * Shared string constants: HTTP client names, attribute keys for a WebDAV login name and password,
 * and metadata keys for a WebDAV status code and description.
 */
namespace Lorronix.Library.Content;

public static class Constants
{
    public const string NextcloudHttpClientName = "NextcloudHttpClient";
    public const string WebDavHttpClientName = "WebDavHttpClient";

    public const string WebDavLoginNameAttribute = "webdav_loginName";
    public const string WebDavPasswordAttribute = "webdav_password";

    public const string StatusCodeMetadataName = "webDavStatusCode";
    public const string DescriptionMetadataName = "webDavDescription";
}
