/*
 * Checks that adding or deleting a local scene or application package discards the ETag stored for
 * its file path, so a later cloud check cannot match a tag that belonged to an earlier copy. It
 * starts a host with the Nextcloud, scenes, applications, metadata and encryption registrations
 * and seeds ETags for the two target paths. It then creates the files through each file service
 * and finally deletes the application with a backup.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Library.Content.ETag;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.File.Scenes.Files;

namespace Lorronix.Library.Files.Tests;

public class ContentTests
{
    [Fact]
    public async Task LocalFileChanges_DropTheStoredETag()
    {
        var data = Harness.TempDir();
        using var host = await Harness.Start(data, (services, configuration) =>
        {
            ((IConfigurationBuilder)configuration).AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["Content:Nextcloud:Url"] = "http://localhost:1/", ["Content:Folder:0"] = "Lorronix",
            });
            services.AddNextcloud(configuration);
            services.AddScenesMetadata();
            services.AddScenesFiles(configuration);
            services.AddScenesContent();
            services.AddApplicationsMetadata();
            services.AddContentEncryption();
            services.AddApplicationsContentEncryption();
            services.AddApplicationsFiles(configuration);
            services.AddApplicationsContent();
        });
        var eTags = host.Services.GetRequiredService<IETagService>();
        var package = Harness.Zip(("metadata.yml", Harness.Metadata("lobby", "2.4.0", "Lobby")));
        // These names follow GetFileSystemName for the package metadata: name Lobby, identifier
        // lobby and the 2.4 part of version 2.4.0 give Lobby-lobby-2.4.
        var scenePath = Path.Combine(data, "scenes", "Lobby-lobby-2.4.lorronix");
        var applicationPath = Path.Combine(data, "applications", "Lobby-lobby-2.4.zip");
        await eTags.Write(scenePath, "\"s1\"", default);
        await eTags.Write(applicationPath, "\"a1\"", default);

        await host.Services.GetRequiredService<IScenesFileService>().CreateFile(Harness.Write(data, "s.lorronix", package), default);
        var applications = host.Services.GetRequiredService<IApplicationsFileService>();
        await applications.CreateFile(Harness.Write(data, "a.zip", package), default);

        // Read gives an empty Value here, which the test takes as no stored tag.
        Assert.Equal("", (await eTags.Read(scenePath, default)).Value);
        Assert.Equal("", (await eTags.Read(applicationPath, default)).Value);
        await eTags.Write(applicationPath, "\"a2\"", default);
        // A fresh tag is written first, so this step checks deletion on its own and not what
        // CreateFile already cleared.
        applications.DeleteFile("lobby", "2.4", backup: true);
        Assert.Equal("", (await eTags.Read(applicationPath, default)).Value);
    }
}
