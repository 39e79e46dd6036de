/*
 * Links accounts end to end through a host built by the shared StandIns collection fixture. One
 * test links a cloud account by a login flow, puts a package and its WebDAV properties on the
 * server, and checks that the application catalogue lists it and the downloader stores it. The
 * other test checks how the identity validator reacts to what is held in token storage. Each test
 * builds its own host and signs in before using its services, so the order of calls inside a test
 * matters.
 */
using CommunityToolkit.Mvvm.Messaging;
using Lorronix.Applications.Content;
using Lorronix.Applications.Content.Nextcloud;
using Lorronix.Applications.Identity;
using Lorronix.Applications.Provider;
using Lorronix.Library.Content.WebDav;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using static Lorronix.Applications.Constants.Metadata;

namespace Lorronix.Applications.Tests;

[Collection(nameof(StandIns))]
public class AccountTests(StandIns standIns)
{
    [Fact]
    public async Task Nextcloud_account_linked_by_login_flow_lists_and_downloads_its_applications()
    {
        using var host = await standIns.Player(new() { ["Content:Nextcloud:Enabled"] = "true" });
        await StandIns.SignIn(host);
        var validator = host.Services.GetRequiredService<INextcloudAccountValidator>();
        var results = new List<bool>();
        var messenger = host.Services.GetRequiredService<IMessenger>();
        // Every authorization result the validator publishes is recorded here; the test later
        // expects exactly one, and it must be true.
        messenger.Register<NextcloudAccountValidationAuthorizationResultMessage>(this, (_, m) => results.Add(m.Authorized));
        // The Player shows the login page in a web view, where the user signs in.
        messenger.Register<NextcloudAccountLoginMessage>(new object(), (_, m) =>
        {
            // The handler acts as the user in the web view: it posts the credentials to the login
            // URI carried by the message. It blocks on Result because a messenger handler returns
            // void.
            using var browser = new HttpClient();
            browser.PostAsync(m.Uri, new FormUrlEncodedContent(new Dictionary<string, string> { ["user"] = "alice", ["password"] = "secret" })).Result.EnsureSuccessStatusCode();
        });
        Assert.True(await validator.HasToValidate(default));

        // Validation is bounded to 60 seconds, so a login flow that never completes fails the test
        // instead of hanging it.
        await validator.Validate(default).WaitAsync(TimeSpan.FromSeconds(60));

        Assert.Equal([true], results);
        Assert.False(await validator.HasToValidate(default));
        var webDav = host.Services.GetRequiredService<IWebDavService>();
        // The catalogue values asserted below must equal these WebDAV properties, for example
        // LorronixVersion 3.2 and ApplicationVersion 1.4, and the Unity engine string becomes
        // EngineType.Unity.
        Assert.True((await webDav.Upload("n.zip", new MemoryStream(await StandIns.Package(host, "com.n", "3.2")), null, default)).IsSuccess);
        Assert.True((await webDav.WriteMetadata("n.zip", new Dictionary<WebDavProperty, string> { [IdentifierProperty] = "com.n", [NameProperty] = "N", [LorronixVersionProperty] = "3.2",
            [ApplicationVersionProperty] = "1.4", [EngineProperty] = "Unity", [EngineVersionProperty] = "2022.3" }, default)).IsSuccess);
        var catalogue = host.Services.GetRequiredService<IApplicationProvider>();
        await catalogue.Update(default);
        var cloudData = catalogue.Get("com.n").CloudData!;
        Assert.Equal(("N", "3.2", "1.4", (Lorronix.Metadata.Applications.ApplicationMetadata.EngineType?)Lorronix.Metadata.Applications.ApplicationMetadata.EngineType.Unity, "2022.3"),
            (catalogue.Get("com.n").Name[""], cloudData.LorronixVersion, cloudData.ApplicationVersion, cloudData.Engine, cloudData.EngineVersion));

        // A successful download must both store the file under identifier com.n and version 3.2
        // and fill the catalogue entry's LocalData.
        Assert.True((await host.Services.GetRequiredService<IPlayerApplicationDownloaderService>().Download("com.n", new Progress<float>(), default)).IsSuccess);
        Assert.True(host.Services.GetRequiredService<IApplicationsFileService>().FileExists("com.n", "3.2"));
        Assert.NotNull(catalogue.Get("com.n").LocalData);
    }

    [Fact]
    public async Task Stored_refresh_token_spares_a_new_sign_in_until_it_is_deleted_or_not_a_token()
    {
        using var host = await standIns.Player();
        var storage = host.Services.GetRequiredService<IIdentityTokenStorage>();
        var validator = host.Services.GetRequiredService<IIdentityAccountValidator>();
        // With nothing stored, validation is required; once the signed-in refresh token is
        // written, it is no longer required.
        Assert.Null(await storage.Read(default));
        Assert.True(await validator.HasToValidate(default));

        await StandIns.SignIn(host);
        await storage.Write(host.Services.GetRequiredService<IOptions<IdentityContext>>().Value.RefreshToken, default);
        Assert.False(await validator.HasToValidate(default));

        // A stored value that is not a token brings validation back, as if nothing were stored.
        await storage.Write("not-a-token", default);
        Assert.True(await validator.HasToValidate(default));
        await storage.Delete(default);
        Assert.Null(await storage.Read(default));
    }
}
