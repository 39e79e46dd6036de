namespace Lorronix.Library.Content.Nextcloud;

/// <summary>
/// The signed-in Nextcloud account: WebDAV base address and app password, set at run time.
/// </summary>
public class NextcloudContext
{
    public Uri BaseAddress { get; set; }
    public string LoginName { get; set; }
    public string AppPassword { get; set; }
}
