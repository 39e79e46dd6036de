/*
 * Checks what the applications provider and the encryption-key provider return from the Content
 * API run by StandIns. The test writes a JSON catalogue into that server's data folder before
 * building the services. It then expects listing to fail without a bearer token and to succeed
 * after a password login through IIdentityService. Listing keeps only published applications with
 * a Player file, while key lookup by numeric id or by identifier is not limited to the listed
 * applications.
 */
using Lorronix.Content.Applications.Services;
using Lorronix.Metadata.Applications;
using Microsoft.Extensions.DependencyInjection;

namespace Lorronix.Library.Identity.Tests;

public class ContentApplicationsTests
{
    /// <summary>
    /// com.a is published and has an Android file and a Player file, com.b is a draft, and com.c is
    /// published but has only a Windows file; only com.a is expected in the listing.
    /// </summary>
    private const string Catalogue = """
        [
          { "id": 1, "identifier": "com.a", "status": "PublishedAsVotable", "name": { "en": "A" }, "encryptionKey": "key-a",
            "userId": "u1", "user": { "firstName": "Ada", "lastName": "Lovelace" }, "organizationId": "o1", "organization": { "name": "Org" },
            "files": [
              { "identifier": "a.apk", "platform": "Android", "engine": "Unity", "lorronixVersion": "3.2" },
              { "identifier": "a.zip", "platform": "Player", "engine": "Unity", "engineVersion": "2022.3", "applicationVersion": "1.4",
                "lorronixVersion": "3.2", "eTag": "\"e1\"", "size": 42, "fileUrl": "files/a.zip", "created": "2024-01-02T03:04:05Z", "modified": "2024-02-02T03:04:05Z" } ] },
          { "id": 2, "identifier": "com.b", "status": "Draft", "encryptionKey": "key-b",
            "files": [ { "identifier": "b.apk", "platform": "Android" } ] },
          { "id": 3, "identifier": "com.c", "status": "PublishedAsVotable", "encryptionKey": "key-c",
            "files": [ { "identifier": "c.zip", "platform": "Windows" } ] }
        ]
        """;

    [Fact]
    public async Task Catalogue_lists_published_applications_for_the_platform_and_gives_their_keys()
    {
        // Each test starts its own servers, so the catalogue written next is seen only by this
        // test's providers.
        await using var standIns = await StandIns.Start();
        await File.WriteAllTextAsync(Path.Combine(standIns.ContentData, "applications.json"), Catalogue);
        await using var services = standIns.Services();
        var applicationsProvider = services.GetRequiredService<IApplicationsProvider>();

        // The Content API needs the signed-in user's bearer token.
        Assert.True((await applicationsProvider.GetAll(default)).IsFailed);
        Assert.Equal(LoginResultCode.Ok, await services.GetRequiredService<IIdentityService>().Login(StandIns.ContentUser, "content", default));

        // A single result means the draft com.b and the Windows-only com.c are dropped; the
        // details asserted next come from a.zip, the Player file, because the Android file carries
        // no application version, ETag or size.
        var application = Assert.Single((await applicationsProvider.GetAll(default)).Value);
        Assert.Equal(("com.a", "A", "1.4", ApplicationMetadata.EngineType.Unity, "2022.3", "\"e1\"", 42L, ".zip"),
            (application.Identifier, application.Name["en"], application.ApplicationVersion, application.Engine, application.EngineVersion, application.ETag, application.Size, application.FileExtension));
        // The name is taken from user.firstName, the organization from organization.name, and
        // Modified is the file's modified time read as UTC.
        Assert.Equal(("Ada", "Org", new DateTime(2024, 2, 2, 3, 4, 5, DateTimeKind.Utc)),
            (application.CreatedByFirstName, application.CreatedByOrganization, application.Modified));

        var keyProvider = services.GetRequiredService<IApplicationsEncryptionKeyProvider>();
        // Keys come back in the order of the requested ids, and com.c's key is returned even
        // though com.c is not listed.
        Assert.Equal(["key-a", "key-c"], (await keyProvider.Get([1, 3], default)).Value.Select(k => k.EncryptionKey));
        // The empty identifier adds no entry, and the draft com.b still yields its key together
        // with its numeric id 2.
        Assert.Equal([(2, "key-b")], (await keyProvider.Get(["com.b", ""], default)).Value.Select(k => (k.Id, k.EncryptionKey)));
        // An identifier that is absent from the catalogue makes the whole result failed rather
        // than empty.
        Assert.True((await keyProvider.Get("com.unknown", default)).IsFailed);
    }
}
