/*
 * Runs the cloud content stack against StandIns: an identity login, Nextcloud authorization,
 * WebDAV folders, uploads and metadata, and ETag checks for local copies. LoggedIn builds a fresh
 * service provider and logs in each time. This lets the first test show that credentials saved
 * through one provider are found by the next. The second test tracks ETags through download,
 * re-upload and a missing file, then clears credentials and expects the checked calls to fail.
 */
using System.Text;
using Lorronix.Library.Content;
using Lorronix.Library.Content.ETag;
using Lorronix.Library.Content.Nextcloud;
using Lorronix.Library.Content.WebDav;
using Lorronix.Library.Core.Utilities;
using Microsoft.Extensions.DependencyInjection;

namespace Lorronix.Library.Identity.Tests;

public class CloudContentTests
{
    /// <summary>
    /// A custom WebDAV property in the Nextcloud namespace, written as file metadata and requested
    /// back by ReadFiles.
    /// </summary>
    private static readonly WebDavProperty s_identifier = new("http://nextcloud.org/ns", "metadata-identifier");

    [Fact]
    public async Task Nextcloud_account_authorized_once_serves_versioned_files_with_etags()
    {
        await using var standIns = await StandIns.Start();
        await using var services = await LoggedIn(standIns);

        // The login flow that hands out these credentials is tested with the Player (AccountTests).
        Assert.True((await services.GetRequiredService<INextcloudService>().Authorize("alice", "secret", default)).IsSuccess);

        // Another start of the program finds the credentials in the identity account.
        await using var later = await LoggedIn(standIns);
        Assert.True((await later.GetRequiredService<INextcloudService>().IsAuthorized(default)).IsSuccess);
        var version = later.GetRequiredService<IVersionProvider>().GetShortVersionString();
        var webDav = later.GetRequiredService<IWebDavService>();
        Assert.True((await webDav.CreateFolderTree($"content/{version}", default)).IsSuccess);
        Assert.True((await webDav.CreateFolderTree("content/1.0", default)).IsSuccess);
        // Each body is its own path, so downloaded text shows which copy was served.
        foreach (var path in new[] { $"content/{version}/app.zip", "content/app.zip", "content/1.0/old.zip" })
            Assert.True((await webDav.Upload(path, new MemoryStream(Encoding.UTF8.GetBytes(path)), null, default)).IsSuccess);
        Assert.True((await webDav.WriteMetadata($"content/{version}/app.zip", new Dictionary<WebDavProperty, string> { [s_identifier] = "com.a" }, default)).IsSuccess);

        var cloud = later.GetRequiredService<ICloudContentService>();
        Assert.True(await cloud.IsAuthorized(default));
        var files = await cloud.ReadFiles(string.Empty, [s_identifier], default);
        // Files under the current version folder and the content root are listed, but the 1.0
        // folder is left out.
        Assert.Equal([$"content/{version}/app.zip", "content/app.zip"], files.Keys.Order(StringComparer.Ordinal));
        Assert.Equal("com.a", files[$"content/{version}/app.zip"][s_identifier]);
        // The name resolves to the copy in the current version folder, even though another sits in
        // the root.
        Assert.Equal($"content/{version}/app.zip", await cloud.GetActualFilePath("app.zip", default));

        var local = Path.Combine(Directory.CreateTempSubdirectory().FullName, "app.zip");
        var (downloaded, etag) = await cloud.Download($"content/{version}/app.zip", local, null, default);
        Assert.True(downloaded);
        Assert.Equal($"content/{version}/app.zip", await File.ReadAllTextAsync(local));
        await cloud.WriteLocalETag(local, etag, default);
        // With the ETag from the download stored locally, the remote file counts as unchanged.
        Assert.False(await cloud.FileHasUpdates($"content/{version}/app.zip", local, default));
    }

    [Fact]
    public async Task Etags_tell_changed_files_and_wrong_or_cleared_credentials_are_refused()
    {
        await using var standIns = await StandIns.Start();
        await using var services = await LoggedIn(standIns);
        var nextcloud = services.GetRequiredService<INextcloudService>();
        Assert.True((await nextcloud.Authorize("alice", "secret", default)).IsSuccess);
        var webDav = services.GetRequiredService<IWebDavService>();
        var etags = services.GetRequiredService<IETagService>();
        Assert.True((await webDav.Upload("a.bin", new MemoryStream([1, 2, 3]), null, default)).IsSuccess);
        var local = Path.Combine(Directory.CreateTempSubdirectory().FullName, "a.bin");

        // There is no local file and no stored tag yet, so the remote file counts as updated.
        Assert.True((await webDav.FileHasUpdates("a.bin", local, etags, default)).Value);
        var etag = (await webDav.Download("a.bin", local, null, default)).Value;
        await etags.Write(local, etag, default);
        Assert.False((await webDav.FileHasUpdates("a.bin", local, etags, default)).Value);
        // Uploading different bytes gives the remote file a new ETag that no longer matches the
        // stored one.
        Assert.True((await webDav.Upload("a.bin", new MemoryStream([1, 2, 3, 4]), null, default)).IsSuccess);
        Assert.True((await webDav.FileHasUpdates("a.bin", local, etags, default)).Value);
        Assert.True((await webDav.Download("missing.bin", local, null, default)).IsFailed);

        // After clearing, the authorization check, a wrong password and a plain WebDAV request all
        // fail.
        Assert.True((await nextcloud.ClearCredentials(default)).IsSuccess);
        Assert.True((await nextcloud.IsAuthorized(default)).IsFailed);
        Assert.True((await nextcloud.Authorize("alice", "wrong", default)).IsFailed);
        Assert.True((await webDav.ResourceExists("a.bin", default)).IsFailed);
    }

    /// <summary>
    /// Returns a new provider with the content user already logged in; the caller disposes it.
    /// </summary>
    private static async Task<ServiceProvider> LoggedIn(StandIns standIns)
    {
        var services = standIns.Services();
        Assert.Equal(LoginResultCode.Ok, await services.GetRequiredService<IIdentityService>().Login(StandIns.ContentUser, "content", default));
        return services;
    }
}
