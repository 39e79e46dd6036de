using Lorronix.Applications.Application;
using Lorronix.Applications.Cache;
using Lorronix.Applications.Images;
using Lorronix.Applications.ApplicationSupport;
using Lorronix.Applications.Content;
using Lorronix.Applications.Content.Jobs;
using Lorronix.Applications.Jobs;
using Lorronix.Applications.Provider;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Metadata.Applications;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Quartz;

namespace Lorronix.Applications.Tests;

/// <summary>
/// The StandIns instance is created once for the collection and handed to each test through the
/// constructor, so the servers and their data folders are shared.
/// </summary>
[Collection(nameof(StandIns))]
public class CatalogueTests(StandIns standIns)
{
    /// <summary>
    /// Bytes served as com.a's thumbnail; the tests compare the registered image and the cached
    /// file with them byte for byte.
    /// </summary>
    private static readonly byte[] s_thumbnail = [137, 80, 78, 71, 1, 2, 3];

    /// <summary>
    /// The catalogue, with ETag "e1", is on disk and the content user is signed in before any test
    /// calls Update on the returned host.
    /// </summary>
    private async Task<IHost> Published()
    {
        var host = await standIns.Player();
        await WriteCatalogue(host, "\"e1\"");
        await StandIns.SignIn(host);
        return host;
    }

    /// <summary>
    /// Writes three applications. com.a has an Android file, a downloadable Player package and a
    /// thumbnail. com.b has a Player file with no size or URL. com.d has only an Android file. The
    /// ETag goes through JsonSerializer so its own quote marks stay escaped inside the JSON string;
    /// both com.a files get it.
    /// </summary>
    private async Task WriteCatalogue(IHost host, string eTag)
    {
        Directory.CreateDirectory(Path.Combine(standIns.ContentData, "files"));
        // The package is encrypted with key-a, the same key the JSON lists as com.a's
        // encryptionKey, so preparing it without an explicit key can decrypt it.
        await File.WriteAllBytesAsync(Path.Combine(standIns.ContentData, "files", "a.virooapp"), await StandIns.Package(host, "com.a", "3.2", "key-a"));
        await File.WriteAllBytesAsync(Path.Combine(standIns.ContentData, "files", "a.png"), s_thumbnail);
        await File.WriteAllTextAsync(Path.Combine(standIns.ContentData, "applications.json"), $$"""
            [ { "id": 1, "identifier": "com.a", "status": "PublishedAsVotable", "name": { "en": "A" }, "encryptionKey": "key-a",
                "thumbnailUrl": "{{standIns.ContentApi}}files/a.png", "thumbnailETag": "t1", "files": [
                { "identifier": "a.apk", "platform": "Android", "engine": "Unity", "lorronixVersion": "3.2", "eTag": {{System.Text.Json.JsonSerializer.Serialize(eTag)}}, "size": 9 },
                { "identifier": "a.virooapp", "platform": "Player", "engine": "Unity", "lorronixVersion": "3.2", "eTag": {{System.Text.Json.JsonSerializer.Serialize(eTag)}}, "size": 9, "fileUrl": "{{standIns.ContentApi}}files/a.virooapp" } ] },
              { "id": 2, "identifier": "com.b", "status": "PublishedAsVotable", "encryptionKey": "key-b", "files": [
                { "identifier": "b.virooapp", "platform": "Player", "engine": "Unity", "lorronixVersion": "3.3", "eTag": "\"b\"" } ] },
              { "id": 3, "identifier": "com.d", "status": "PublishedAsVotable", "encryptionKey": "key-d", "files": [
                { "identifier": "d.apk", "platform": "Android", "engine": "Unity", "lorronixVersion": "3.3", "eTag": "\"d\"", "size": 1 } ] } ]
            """);
    }

    /// <summary>
    /// com.d, with no Player file, is expected to be left out. com.b has no size, so its cloud size
    /// reads 0. com.a is not downloaded, so LocalData is null. Only com.a of the two history
    /// entries is still listed, so com.gone is expected to vanish.
    /// </summary>
    [Fact]
    public async Task Catalogue_lists_cloud_applications_and_drops_history_entries_no_longer_listed()
    {
        using var host = await Published();
        var history = host.Services.GetRequiredService<IApplicationHistoryService>();
        await history.SaveRanApplication("com.gone", new Version(1, 0), ApplicationEnvironments.Cloud, default);
        await history.SaveRanApplication("com.a", new Version(3, 2), ApplicationEnvironments.Cloud, default);
        var catalogue = host.Services.GetRequiredService<IApplicationProvider>();

        await catalogue.Update(default);

        Assert.Equal(["com.a", "com.b"], catalogue.Applications.Select(a => a.Identifier));
        Assert.Equal(0, catalogue.Get("com.b").CloudData!.Size);
        Assert.Equal(("A", "3.2", null), (catalogue.Get("com.a").Name["en"], catalogue.Get("com.a").CloudData!.LorronixVersion, catalogue.Get("com.a").LocalData));
        Assert.Equal(["com.a"], history.GetRanApplications(ApplicationEnvironments.Cloud).Select(h => h.Identifier));
    }

    /// <summary>
    /// With the harness window (extended from 3.0, supported 3.2 to 3.4): 2.9 is below 3.0, 3.0 is
    /// extended, 3.2 and 3.4 are supported, and 3.4.1 is above 3.4 because Version compares the
    /// extra part. A null engine at 3.1 is expected as extended, and Unreal, which has no
    /// configured window, throws.
    /// </summary>
    [Fact]
    public async Task Engine_version_window_gives_supported_extended_or_not_supported()
    {
        using var host = await standIns.Player();
        var checker = host.Services.GetRequiredService<IApplicationSupportChecker>();

        Assert.Equal(
            [ApplicationSupportTypes.NotSupported, ApplicationSupportTypes.ExtendedSupport, ApplicationSupportTypes.Supported, ApplicationSupportTypes.Supported, ApplicationSupportTypes.NotSupported],
            new[] { "2.9", "3.0", "3.2", "3.4", "3.4.1" }.Select(v => checker.Check(ApplicationMetadata.EngineType.Unity, Version.Parse(v))));
        Assert.Equal(ApplicationSupportTypes.ExtendedSupport, checker.Check(null, new Version(3, 1)));
        Assert.Throws<InvalidOperationException>(() => checker.Check(ApplicationMetadata.EngineType.Unreal, new Version(3, 2)));
    }

    [Fact]
    public async Task Download_job_fetches_the_player_file_which_is_then_decrypted_and_unpacked()
    {
        using var host = await Published();
        var catalogue = host.Services.GetRequiredService<IApplicationProvider>();
        await catalogue.Update(default);
        Assert.Equal(s_thumbnail, host.Services.GetRequiredService<ILoadableImageRegistry>().Get("com.a")!.Bytes);
        var scheduler = await host.Services.GetRequiredService<ISchedulerFactory>().GetScheduler();
        var done = new TaskCompletionSource<Exception?>();
        // The listener's last callback settles the task with the job's exception, null on success;
        // TrySetResult ignores any later call.
        scheduler.ListenerManager.AddJobListener(new JobListener("test", (_, _) => Task.CompletedTask, (_, exception, _) => Task.FromResult(done.TrySetResult(exception))));

        await scheduler.ScheduleJob(host.Services.GetRequiredService<IApplicationDownloadJobFactory>().Create("com.a"), TriggerBuilder.Create().StartNow().Build());

        // The 30-second bound makes a stuck job fail the test instead of hanging it.
        Assert.Null(await done.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        Assert.Equal("3.2", catalogue.Get("com.a").LocalData!.LorronixVersion);
        // With both copies the thumbnail is kept in the cache beside the applications.
        var thumbnail = host.Services.GetRequiredService<IThumbnailCacheService>().GetThumbnailData("com.a")!;
        Assert.Equal("t1", thumbnail.ThumbnailETag);
        Assert.Equal(s_thumbnail, await File.ReadAllBytesAsync(thumbnail.ThumbnailUri!.LocalPath));
        Assert.True((await host.Services.GetRequiredService<IApplicationProcessor>().Prepare("com.a", "3.2", default)).IsSuccess);
        var directory = host.Services.GetRequiredService<IApplicationsFileService>().GetDirectoryPath("com.a", "3.2", false);
        // The package's run.exe holds the text "run", so reading it back shows the archive was
        // both decrypted and unpacked.
        Assert.Equal("run", await File.ReadAllTextAsync(Path.Combine(directory, "run.exe")));
        // No ".decrypted" file may be left beside the downloaded package once it is prepared.
        Assert.False(File.Exists(Path.ChangeExtension(host.Services.GetRequiredService<IApplicationsFileService>().GetFilePath("com.a", "3.2", false), ".decrypted")));
    }

    [Fact]
    public async Task Changed_etag_asks_for_a_new_download_and_a_wrong_key_or_damaged_file_is_not_unpacked()
    {
        using var host = await Published();
        await host.Services.GetRequiredService<IApplicationProvider>().Update(default);
        var downloader = host.Services.GetRequiredService<IApplicationsDownloaderService>();
        // A non-null Value means a download is needed. After Download it turns null, and an
        // identifier absent from the catalogue (com.c) gives a failed result.
        Assert.NotNull((await downloader.HasToDownload("com.a", "3.2", default)).Value);
        Assert.True((await downloader.Download("com.a", "3.2", new Progress<float>(), default)).IsSuccess);
        Assert.Null((await downloader.HasToDownload("com.a", "3.2", default)).Value);
        Assert.True((await downloader.HasToDownload("com.c", "3.2", default)).IsFailed);

        // The catalogue is rewritten with ETag "e2" and no further Update, and the same file is
        // again expected to need a download.
        await WriteCatalogue(host, "\"e2\"");
        Assert.NotNull((await downloader.HasToDownload("com.a", "3.2", default)).Value);

        var processor = host.Services.GetRequiredService<IApplicationProcessor>();
        Assert.True((await processor.Prepare("com.a", "3.2", "wrong-key", default)).IsFailed);
        var file = host.Services.GetRequiredService<IApplicationsFileService>().GetFilePath("com.a", "3.2", false);
        var bytes = await File.ReadAllBytesAsync(file);
        // ^= 0xFF flips every bit of the byte 20 from the end (0x12 becomes 0xED), so even with
        // the right key Prepare is expected to fail.
        bytes[^20] ^= 0xFF;
        await File.WriteAllBytesAsync(file, bytes);
        Assert.True((await processor.Prepare("com.a", "3.2", default)).IsFailed);
    }
}
