/*
 * Tests two update paths: a signed appcast feed handled by the application updater, and a JSON
 * info endpoint handled by an updater looked up by reflection. Publish writes a small shell
 * installer and its appcast entry into a new folder of the fixture's feed. It signs the installer
 * bytes with an Ed25519 key that each test instance generates, and the host is configured with the
 * matching public key. The installer argument is a temp path that the script writes to, so
 * installation shows up as that file. ExitRecorder replaces the exit service, so an update records
 * an exit instead of ending the process.
 */
using System.IO.Abstractions;
using System.Text;
using Lorronix.Applications.Application;
using Lorronix.Applications.Updates;
using Lorronix.Library.Core.Progress;
using Lorronix.Library.File.Files;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;

namespace Lorronix.Applications.Tests;

[Collection(nameof(StandIns))]
public class UpdateTests(StandIns standIns)
{
    private readonly Ed25519PrivateKeyParameters _key = (Ed25519PrivateKeyParameters)GenerateKey().Private;
    /// <summary>
    /// Nothing creates this file beforehand; only a run of the installer script makes it appear.
    /// </summary>
    private readonly string _installed = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    private static Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair GenerateKey()
    {
        var generator = new Ed25519KeyPairGenerator();
        generator.Init(new Ed25519KeyGenerationParameters(new SecureRandom()));
        return generator.GenerateKeyPair();
    }

    /// <summary>Publishes an installer script and its appcast under a folder of the update feed.</summary>
    private Uri Publish(string version, bool damaged = false)
    {
        var folder = Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(Path.Combine(standIns.FeedData, folder));
        // The script writes "installed" followed by a newline into the file given as its first
        // argument.
        var installer = Encoding.UTF8.GetBytes("#!/bin/sh\necho installed > \"$1\"\n");
        var signer = new Ed25519Signer();
        signer.Init(true, _key);
        signer.BlockUpdate(installer, 0, installer.Length);
        var signature = Convert.ToBase64String(signer.GenerateSignature());
        // The signature covers the original bytes, so the damaged copy, with one extra newline, no
        // longer matches the signature or the stated length.
        File.WriteAllBytes(Path.Combine(standIns.FeedData, folder, "setup.sh"), damaged ? [.. installer, (byte)'\n'] : installer);
        File.WriteAllText(Path.Combine(standIns.FeedData, folder, "appcast.xml"), $"""
            <rss version="2.0" xmlns:sparkle="http://www.andymatuschak.org/xml-namespaces/sparkle"><channel><item><title>Player {version}</title>
            <enclosure url="setup.sh" sparkle:version="{version}" length="{installer.Length}" sparkle:edSignature="{signature}" type="application/octet-stream" />
            </item></channel></rss>
            """);
        // The trailing slash makes relative URLs resolve inside the folder rather than replacing
        // its last segment.
        return new Uri(standIns.UpdateFeed, folder + "/");
    }

    private Task<IHost> Player(Uri feed, ExitRecorder exit) => standIns.Player(new()
    {
        ["Sparkle:AppCastFileName"] = "appcast.xml",
        ["Sparkle:PublicKey"] = Convert.ToBase64String(_key.GeneratePublicKey().GetEncoded()),
        ["Sparkle:InstallerArguments"] = _installed,
        ["Sparkle:DownloadsPath"] = Directory.CreateTempSubdirectory().FullName,
    }, (services, configuration) =>
    {
        services.AddApplicationUpdater(configuration);
        services.AddSingleton<IApplicationExitService>(exit);
        // ActivatorUtilities passes the feed as an explicit constructor argument and fills the
        // remaining parameters from the container.
        services.AddSingleton<IApplicationUpdateService>(provider => ActivatorUtilities.CreateInstance<FeedUpdateService>(provider, feed));
    });

    [Fact]
    public async Task Newer_signed_update_is_downloaded_installed_and_the_application_exits()
    {
        var exit = new ExitRecorder();
        using var host = await Player(Publish("999.0"), exit);
        var updates = host.Services.GetRequiredService<IApplicationUpdateService>();
        var progress = new List<float>();
        updates.OnApplicationDownloadProgressChanged += (_, e) => progress.Add(e.Progress);

        // Version 999.0 is newer than the running one, so the check downloads, starts the
        // installer and exits.
        Assert.True(await updates.CheckUpdates(default));

        Assert.True(exit.Exited);
        Assert.Equal(100, progress[^1]);
        // The installer runs on its own, so this waits up to 200 × 100 ms = 20 s for it to write
        // the file.
        for (var i = 0; i < 200 && !(File.Exists(_installed) && new FileInfo(_installed).Length > 0); i++) await Task.Delay(100);
        Assert.Equal("installed\n", await File.ReadAllTextAsync(_installed));
    }

    [Fact]
    public async Task Older_version_is_not_downloaded_and_a_download_failing_its_signature_is_not_installed()
    {
        var exit = new ExitRecorder();
        using (var host = await Player(Publish("0.0.1"), exit))
        {
            var updates = host.Services.GetRequiredService<IApplicationUpdateService>();
            var checkedUpdates = new List<bool>();
            updates.OnApplicationUpdatesChecked += (_, e) => checkedUpdates.Add(e.HasToUpdate);
            Assert.False(await updates.CheckUpdates(default));
            // Version 0.0.1 is older, so the check event fires exactly once, with false.
            Assert.Equal([false], checkedUpdates);
        }

        using (var host = await Player(Publish("999.0", damaged: true), exit))
        {
            var updates = host.Services.GetRequiredService<IApplicationUpdateService>();
            var errors = 0;
            updates.OnApplicationDownloadError += (_, _) => errors++;
            Assert.False(await updates.CheckUpdates(default));
            // The damaged download raises exactly one error, and the check returns false.
            Assert.Equal(1, errors);
        }

        Assert.False(exit.Exited);
        // Neither host exited and the installer never ran.
        Assert.False(File.Exists(_installed));
    }

    [Fact]
    public async Task Older_updater_takes_a_newer_feed_version_downloads_it_and_refuses_an_unsigned_installer()
    {
        var folder = Path.Combine(standIns.FeedData, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var feed = new Uri(standIns.UpdateFeed, Path.GetFileName(folder) + "/");
        await File.WriteAllTextAsync(Path.Combine(folder, "setup.exe"), "not signed");
        using var host = await standIns.Player(configure: (services, _) =>
        {
            services.AddProcessIntegration();
            // The tuple sets the feed root and its info.json endpoint in one assignment.
            services.Configure<UpdatesConfiguration>(o => (o.Url, o.InfoEndpoint) = (feed, feed + "info.json"));
            var updates = typeof(IUpdater).Assembly;
            services.AddSingleton(typeof(ICertificateValidator), updates.GetType("Lorronix.Applications.Updates.CertificateValidator")!);
            services.AddSingleton(typeof(IUpdater), updates.GetType("Lorronix.Applications.Updates.Updater")!);
        });
        var updater = host.Services.GetRequiredService<IUpdater>();

        await File.WriteAllTextAsync(Path.Combine(folder, "info.json"), $$"""{ "Version": "0.1", "Url": "{{feed}}setup.exe", "Size": 10 }""");
        // The same info.json is rewritten between calls, so each HasToUpdate reads it again: 0.1
        // is older, 999.0 is newer.
        Assert.False(await updater.HasToUpdate(default));
        await File.WriteAllTextAsync(Path.Combine(folder, "info.json"), $$"""{ "Version": "999.0", "Url": "{{feed}}setup.exe", "Size": 10 }""");
        Assert.True(await updater.HasToUpdate(default));
        Assert.True(await updater.HasFreeSpaceToDownload(default));

        var path = await updater.Download(new Progress<float>(), default);

        Assert.Equal("not signed", await File.ReadAllTextAsync(path));
        // The downloaded file carries no signature, so Install refuses it and returns false.
        Assert.False(updater.Install(path));
    }

    private sealed class FeedUpdateService(Uri feed, IApplicationUpdater updater, IFileDownloader fileDownloader, IFileSystem fileSystem, IProgressFactory progressFactory)
        : ApplicationUpdateService(updater, fileDownloader, fileSystem, progressFactory)
    {
        protected override Uri GetApplicationUpdatesBaseAddress() => feed;
    }

    private sealed class ExitRecorder : IApplicationExitService
    {
        public bool Exited { get; private set; }

        /// <summary>
        /// Both exit paths set the same flag, so the tests see either kind of exit.
        /// </summary>
        public void Exit() => Exited = true;

        public void ForceExit() => Exited = true;
    }
}
