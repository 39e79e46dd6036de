/*
 * Reads an application's metadata from its file, choosing the reader by file extension. Encrypted
 * application files go to the encryption service. APK and ZIP archives are read by the metadata
 * reader service from a fixed entry path inside the archive. One overload opens the file by path
 * and delegates to the stream overload, which does the dispatch.
 */
using FluentResults;
using System.IO.Abstractions;
using Lorronix.Content.Encryption.Applications;
using Lorronix.Library.Applications.Metadata;
using Lorronix.Metadata.Applications;

namespace Lorronix.Content.Applications.Services;

internal sealed class ApplicationMetadataProvider : IApplicationMetadataProvider
{
    private readonly IApplicationEncryptionService _applicationEncryptionService;
    private readonly IFileSystem _fileSystem;
    private readonly IApplicationMetadataReaderService _applicationMetadataReaderService;

    public ApplicationMetadataProvider(IApplicationEncryptionService applicationEncryptionService, IFileSystem fileSystem, IApplicationMetadataReaderService applicationMetadataReaderService)
    {
        _applicationEncryptionService = applicationEncryptionService;
        _fileSystem = fileSystem;
        _applicationMetadataReaderService = applicationMetadataReaderService;
    }

    public async System.Threading.Tasks.Task<Result<ApplicationMetadata>> ReadApplicationMetadata(string applicationFilePath, CancellationToken cancellationToken)
    {
        // The stream is disposed only after the awaited read completes, because await using holds
        // it until the method returns.
        await using System.IO.Stream applicationFileStream = _fileSystem.File.OpenRead(applicationFilePath);
        return await ReadApplicationMetadata(applicationFilePath, applicationFileStream, cancellationToken);
    }

    public async System.Threading.Tasks.Task<Result<ApplicationMetadata>> ReadApplicationMetadata(string applicationFileName, Stream applicationFileStream, CancellationToken cancellationToken)
    {
        // The extension comes only from the name, not from the stream contents, and is compared
        // ordinally, so an upper-case extension such as ".ZIP" falls through to the failure.
        string extension = _fileSystem.Path.GetExtension(applicationFileName);

        if (string.Equals(extension, ".virooapp", StringComparison.Ordinal))
        {
	    return await _applicationEncryptionService.ReadMetadata(applicationFileStream, cancellationToken);
        }

        if (string.Equals(extension, ".apk", StringComparison.Ordinal))
        {
            return this.ReadZipFileApplicationMetadata(applicationFileStream, "assets/Lorronix/metadata.yml");
        }

        if (string.Equals(extension, ".zip", StringComparison.Ordinal))
        {
            return this.ReadZipFileApplicationMetadata(applicationFileStream, "metadata.yml");
        }

        return Result.Fail("File is not a valid Lorronix application file");
    }

    private Result<ApplicationMetadata> ReadZipFileApplicationMetadata(Stream applicationFileStream, string metadataFilePath)
    {
        // Any reader failure is replaced by the generic invalid-file message, so the reader's own
        // error details do not reach the caller.
        var readApplicationMetadataResult = _applicationMetadataReaderService.Read(applicationFileStream, metadataFilePath);

        if (!readApplicationMetadataResult.IsSuccess)
        {
            return Result.Fail("File is not a valid Lorronix application file");
        }

        return readApplicationMetadataResult;
    }
}
