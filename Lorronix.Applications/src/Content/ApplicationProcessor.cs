/*
 * Prepares downloaded application packages for use by extracting them into their application
 * directory, decrypting first when needed, and removes extracted directories again. Each Prepare
 * first clears the target directory, writes any decrypted copy next to the package with the
 * ".decrypted" extension, extracts from it and then deletes that copy. The first Prepare overload
 * fetches the key from the key provider and decrypts only packages with the encrypted extension;
 * the second always decrypts with a caller-supplied key. Failures from key lookup, decryption or
 * extraction are returned as results, and the extracted directory is left as far as it got.
 */
using FluentResults;
using Polly;
using System.IO.Abstractions;
using Lorronix.Content.Applications.Services;
using Lorronix.Content.Encryption.Applications;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.File.Files;

namespace Lorronix.Applications.Content;

internal sealed class ApplicationProcessor(
    IApplicationsEncryptionKeyProvider applicationsEncryptionKeyProvider,
    IApplicationEncryptionService applicationEncryptionService,
    IApplicationsFileService applicationsFileService,
    IFileService fileService,
    IFileSystem fileSystem) : IApplicationProcessor
{
    private const string DecryptedApplicationExtension = ".decrypted";

    public async Task<ResultBase> Prepare(string identifier, string version, CancellationToken cancellationToken)
    {
        var applicationFilePath = applicationsFileService.GetFilePath(identifier, version, false);
        var applicationDirectoryPath = applicationsFileService.GetDirectoryPath(identifier, version, false);

        // Removes any earlier extraction of this identifier and version so the new contents are
        // not mixed with stale files.
        Clear(identifier, version);

        var resourcePackagePath = applicationFilePath;

        // Only this extension marks a package as encrypted; any other file is extracted as it is.
        var isApplicationEncrypted = string.Equals(fileSystem.Path.GetExtension(applicationFilePath), ".virooapp", StringComparison.Ordinal);
        if (isApplicationEncrypted)
        {
            var decryptResult = await DecryptApplication(identifier, applicationFilePath, cancellationToken);
            if (!decryptResult.IsSuccess)
                return decryptResult;

            // Same name with the extension swapped, e.g. "app.virooapp" becomes "app.decrypted";
            // this must match the path DecryptApplicationWithKey writes to.
            resourcePackagePath = fileSystem.Path.ChangeExtension(applicationFilePath, DecryptedApplicationExtension);
        }

        var extractResult = fileService.ExtractToDirectory(fileSystem, resourcePackagePath, applicationDirectoryPath);
        if (!extractResult.IsSuccess)
            return extractResult;

        // Only the decrypted copy is removed; an unencrypted package is the downloaded file itself
        // and stays.
        if (isApplicationEncrypted)
            fileSystem.File.Delete(resourcePackagePath);

        return Result.Ok();
    }

    public async Task<ResultBase> Prepare(string identifier, string version, string encryptionKey, CancellationToken cancellationToken)
    {
        var applicationFilePath = applicationsFileService.GetFilePath(identifier, version, false);
        var applicationDirectoryPath = applicationsFileService.GetDirectoryPath(identifier, version, false);

        Clear(identifier, version);

        // Unlike the other overload, this one decrypts regardless of the file's extension.
        var decryptResult = await DecryptApplicationWithKey(encryptionKey, applicationFilePath, cancellationToken);
        if (!decryptResult.IsSuccess)
            return decryptResult;

        var resourcePackagePath = fileSystem.Path.ChangeExtension(applicationFilePath, DecryptedApplicationExtension);

        var extractResult = fileService.ExtractToDirectory(fileSystem, resourcePackagePath, applicationDirectoryPath);
        if (!extractResult.IsSuccess)
            return extractResult;

        fileSystem.File.Delete(resourcePackagePath);

        return Result.Ok();
    }

    private async Task<ResultBase> DecryptApplication(string identifier, string applicationFilePath, CancellationToken cancellationToken)
    {
        var encryptionKeyResult = await applicationsEncryptionKeyProvider.Get(identifier, cancellationToken);
        if (!encryptionKeyResult.IsSuccess)
            return encryptionKeyResult;

        return await DecryptApplicationWithKey(encryptionKeyResult.Value, applicationFilePath, cancellationToken);
    }

    private async Task<ResultBase> DecryptApplicationWithKey(string encryptionKey, string applicationFilePath, CancellationToken cancellationToken)
    {
        var decryptedApplicationFilePath = fileSystem.Path.ChangeExtension(applicationFilePath, DecryptedApplicationExtension);

        await using var sourceStream = fileSystem.File.OpenRead(applicationFilePath);
        // FileMode.Create overwrites any leftover decrypted copy. Both streams are disposed when
        // this method returns, so the file is closed before extraction opens it.
        await using var destinationStream = fileSystem.File.Open(decryptedApplicationFilePath, FileMode.Create, FileAccess.Write, FileShare.None);

        var decryptResult = await applicationEncryptionService.Decrypt(sourceStream, encryptionKey, destinationStream, cancellationToken);
        if (!decryptResult.IsSuccess)
            return decryptResult;

        return Result.Ok();
    }

    public void ClearAll()
    {
        // Materialized with ToArray so a retry in Clear walks the same fixed list instead of
        // querying the metadata again.
        var applications = applicationsFileService.GetAllMetadata()
            .Select(a => new
            {
                a.Identifier,
                Version = a.LorronixVersion
            })
            .ToArray();

        Clear(applications.Select(a => (a.Identifier, a.Version)));
    }

    public void Clear(string identifier, string version)
    {
        Clear([(identifier, version)]);
    }

    private void Clear(IEnumerable<(string, string)> data)
    {
        // Retries with exponential backoff, using Polly's default attempt count and base delay,
        // when deletion throws IOException or UnauthorizedAccessException; other exceptions
        // propagate at once.
        var resiliencePipeline = new ResiliencePipelineBuilder()
            .AddRetry(new()
            {
                BackoffType = Polly.DelayBackoffType.Exponential,
                ShouldHandle = new PredicateBuilder().Handle<IOException>().Handle<UnauthorizedAccessException>()
            })
            .Build();

        // A retry re-runs the whole loop; directories already deleted are skipped by the Exists
        // check.
        resiliencePipeline.Execute(() =>
        {
            foreach (var d in data)
            {
                var applicationDirectory = applicationsFileService.GetDirectoryPath(d.Item1, d.Item2, false);
                if (fileSystem.Directory.Exists(applicationDirectory))
                    fileSystem.Directory.Delete(applicationDirectory, true);
            }
        });
    }
}
