/*
 * Covers the application package file service on a host from Harness. A package is a zip holding
 * metadata.yml and run.exe, or the same zip encrypted with IApplicationEncryptionService.
 * CreateFile stores it in the data directory's applications folder, named from the metadata as
 * name, identifier and major.minor version. Created and deleted files are announced through
 * IMessenger and collected in _messages. Lookups match on major.minor only, which also drives
 * backups of a replaced copy and duplicate detection in the validation service.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Content.Encryption.Applications;
using Lorronix.Library.Applications.Services;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.File.Applications.Messages;
using Lorronix.Library.Services.Applications.Validation;

namespace Lorronix.Library.Files.Tests;

public class ApplicationFilesTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets its own data and
    /// download directories and message list.
    /// </summary>
    private readonly string _data = Harness.TempDir();
    private readonly string _downloads = Harness.TempDir();
    private readonly List<object> _messages = [];

    private async Task<(Microsoft.Extensions.Hosting.IHost, IApplicationsFileService)> Start()
    {
        var host = await Harness.Start(_data, (services, configuration) =>
        {
            services.AddApplicationsMetadata();
            services.AddApplicationsEntryPointResolver();
            services.AddContentEncryption();
            services.AddApplicationsContentEncryption();
            services.AddApplicationsFiles(configuration);
            services.AddApplicationsValidation();
        });
        var messenger = host.Services.GetRequiredService<IMessenger>();
        // Subscribing before the service is returned means no created or deleted message is
        // missed.
        messenger.Register<LocalApplicationFileCreatedMessage>(this, (_, m) => _messages.Add(m));
        messenger.Register<LocalApplicationFileDeletedMessage>(this, (_, m) => _messages.Add(m));
        return (host, host.Services.GetRequiredService<IApplicationsFileService>());
    }

    private string Package(string fileName, string identifier, string version, string name = "Sample") =>
        Harness.Write(_downloads, fileName, Harness.Zip(("metadata.yml", Harness.Metadata(identifier, version, name)), ("run.exe", "x")));

    [Fact]
    public async Task CreateFile_StoresZipAndEncryptedPackages_UnderTheirMetadataNames()
    {
        var (host, files) = await Start();
        using var _ = host;
        var encrypted = Path.Combine(_downloads, "b.virooapp");
        // The using block closes the encrypted file before CreateFile reads it.
        await using (var destination = System.IO.File.Create(encrypted))
        {
            await host.Services.GetRequiredService<IApplicationEncryptionService>()
                .Encrypt(System.IO.File.OpenRead(Package("b.zip", "Beta", "3.2.0")), "key", destination, default);
        }

        var zipPath = (await files.CreateFile(Package("a.zip", "Alpha", "3.2.1"), default)).Value;
        var encryptedPath = (await files.CreateFile(encrypted, default)).Value;

        // Name Sample, identifier Alpha and version 3.2.1 give Sample-Alpha-3.2.zip. The encrypted
        // package keeps the .virooapp extension.
        Assert.Equal(Path.Combine(_data, "applications", "Sample-Alpha-3.2.zip"), zipPath);
        Assert.Equal(Path.Combine(_data, "applications", "Sample-Beta-3.2.virooapp"), encryptedPath);
        // Asking for 3.2.5 finds Beta 3.2.0, because only major.minor is compared.
        Assert.Equal(encryptedPath, files.GetFilePath("Beta", "3.2.5", false));
        // With the flag set to true, the directory path comes back relative to the data directory
        // and without an extension.
        Assert.Equal(Path.Combine("applications", "Sample-Alpha-3.2"), files.GetDirectoryPath("Alpha", "3.2", true));
        Assert.Equal("run.exe", files.GetMetadata("Alpha", "3.2.0").EntryPoint);
        Assert.Equal(2, _messages.OfType<LocalApplicationFileCreatedMessage>().Count());

        files.DeleteFile("Alpha", "3.2", backup: false);
        Assert.False(files.FileExists("Alpha", "3.2"));
        Assert.False(System.IO.File.Exists(zipPath));
        // The deleted message carries the full path of the removed zip.
        Assert.Equal(zipPath, _messages.OfType<LocalApplicationFileDeletedMessage>().Single().FilePath);
        // After the map is rebuilt from the folder, only Beta remains.
        Assert.True((await files.UpdateMap(default)).IsSuccess);
        Assert.Equal(["Beta"], files.GetAllMetadata().Select(m => m.Identifier));
    }

    [Fact]
    public async Task CreateFile_BacksUpACopyOfTheSameVersionStoredUnderAnotherName()
    {
        var (host, files) = await Start();
        using var _ = host;
        var first = (await files.CreateFile(Package("a.zip", "Alpha", "3.2.0", "Old"), default)).Value;
        // The same identifier and 3.2 line under a different name replaces the Old copy, which is
        // renamed with a .bak suffix.
        var second = (await files.CreateFile(Package("a.zip", "Alpha", "3.2.9", "New"), default)).Value;

        Assert.True(System.IO.File.Exists(first + ".bak"));
        Assert.False(System.IO.File.Exists(first));
        Assert.Equal(second, files.GetFilePath("Alpha", "3.2", false));
        // A zip without metadata.yml is rejected with a failed result.
        Assert.True((await files.CreateFile(Harness.Write(_downloads, "bad.zip", Harness.Zip(("x", "y"))), default)).IsFailed);
    }

    [Fact]
    public async Task Validation_FindsCopiesSharingIdentifierAndShortVersion()
    {
        var (host, files) = await Start();
        using var _ = host;
        var root = files.GetRootPath(false);
        // These files are copied straight into the root, bypassing CreateFile, so the validation
        // has to find them by scanning the folder. one and two share Alpha 3.2, three is 3.3, and
        // four has another identifier.
        System.IO.File.Copy(Package("1.zip", "Alpha", "3.2.0"), Path.Combine(root, "one.zip"));
        System.IO.File.Copy(Package("2.zip", "Alpha", "3.2.4"), Path.Combine(root, "two.zip"));
        System.IO.File.Copy(Package("3.zip", "Alpha", "3.3.0"), Path.Combine(root, "three.zip"));
        System.IO.File.Copy(Package("4.zip", "Gamma", "3.2.0"), Path.Combine(root, "four.zip"));
        var validation = host.Services.GetRequiredService<IApplicationsValidationService>();

        var result = validation.ValidateDuplicatedApplications().Value;

        Assert.False(result.Success);
        var group = Assert.Single(result.Groups);
        Assert.Equal(("Alpha", "3.2", 2), (group.Identifier, group.ShortVersion, group.Applications.Count()));
        Assert.Contains(group.ApplicationToRemove, group.Applications);
        // FindDuplicated counts every Alpha package across versions, three here.
        Assert.Equal(3, validation.FindDuplicated("Alpha").Value.Count());
        System.IO.File.Delete(Path.Combine(root, "two.zip"));
        // With one of the two 3.2 copies removed, no duplicate group is left.
        Assert.True(validation.ValidateDuplicatedApplications().Value.Success);
    }

    [Fact]
    public async Task EntryPointResolver_ReadsMetadata_OrFallsBackToAppExe()
    {
        var (host, _) = await Start();
        using var __ = host;
        var resolver = host.Services.GetRequiredService<IApplicationEntryPointResolver>();
        System.IO.File.WriteAllText(Path.Combine(_downloads, "metadata.yml"), Harness.Metadata("A", "3.2"));
        // The entry point comes from metadata.yml when the file names one.
        Assert.Equal("run.exe", await resolver.Resolve(_downloads, default));
        System.IO.File.WriteAllText(Path.Combine(_downloads, "metadata.yml"), "identifier: A\n");
        // Metadata that names no entry point resolves to app.exe.
        Assert.Equal("app.exe", await resolver.Resolve(_downloads, default));
    }
}
