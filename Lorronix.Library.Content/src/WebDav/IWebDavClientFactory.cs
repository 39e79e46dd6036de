using WebDav;

namespace Lorronix.Library.Content.WebDav;

/// <summary>
/// Represents a WebDAV client factory.
/// </summary>
public interface IWebDavClientFactory
{
    /// <summary>
    /// Creates a new instance of a WebDAV client.
    /// </summary>
    /// <returns>The WebDAV client instance.</returns>
    IWebDavClient Create();
}
