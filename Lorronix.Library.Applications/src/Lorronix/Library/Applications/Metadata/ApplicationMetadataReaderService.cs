/*
 * Reads application metadata out of zip packages. A directory scan opens each matching top-level
 * file, finds the metadata entry in the archive by case-insensitive name, and deserializes it with
 * the injected serializer. A missing entry or a null deserialization result becomes a failed
 * Result rather than an exception. The stream overload leaves the caller's stream open and rewinds
 * it afterwards, so the same stream can be read again.
 */
using FluentResults;
using System.IO.Abstractions;
using System.IO.Compression;
using Lorronix.Metadata;
using Lorronix.Metadata.Applications;

namespace Lorronix.Library.Applications.Metadata;

public interface IApplicationMetadataReaderService
{
    Result<IEnumerable<(string FilePath, ApplicationMetadata? ApplicationMetadata)>> ReadAll(string applicationsDirectoryPath);

    Result<ApplicationMetadata> Read(string applicationFilePath, string metadataFilePath);

    Result<ApplicationMetadata> Read(Stream stream, string metadataFilePath);
}

internal sealed class ApplicationMetadataReaderService : IApplicationMetadataReaderService
{
    /// <summary>
    /// ReadAll scans only files in the given directory itself that match this pattern, not
    /// subdirectories.
    /// </summary>
    private const string SearchPattern = "*.zip";

    private readonly IFileSystem _fileSystem;
    private readonly IMetadataSerializer _metadataSerializer;

    public ApplicationMetadataReaderService(IFileSystem fileSystem, IMetadataSerializer metadataSerializer)
    {
        _fileSystem = fileSystem;
        _metadataSerializer = metadataSerializer;
    }

    public Result<IEnumerable<(string FilePath, ApplicationMetadata? ApplicationMetadata)>> ReadAll(string applicationsDirectoryPath)
    {
        var applications = new List<(string, ApplicationMetadata?)>();

        foreach (var path in _fileSystem.Directory.GetFiles(applicationsDirectoryPath, SearchPattern, SearchOption.TopDirectoryOnly))
        {
            var result = Read(path, Constants.MetadataFileName);
            // A failed read still adds an entry, with null metadata, so the caller sees every
            // matching file. The failure reasons are dropped.
            applications.Add((path, result.IsSuccess ? result.Value : null));
        }

        // A failed Result is never returned here. Exceptions thrown while opening a file or an
        // archive propagate to the caller instead.
        return Result.Ok(applications.AsEnumerable());
    }

    public Result<ApplicationMetadata> Read(string applicationFilePath, string metadataFilePath)
    {
        using var stream = _fileSystem.File.OpenRead(applicationFilePath);
        return Read(stream, metadataFilePath);
    }

    public Result<ApplicationMetadata> Read(Stream stream, string metadataFilePath)
    {
        // leaveOpen is true, so disposing the archive does not close the caller's stream. In the
        // path overload, that method's using disposes the stream.
        using var archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
        var entry = archive.Entries.FirstOrDefault(e => e.FullName.Equals(metadataFilePath, StringComparison.OrdinalIgnoreCase));

        if (entry == null)
        {
            // The stream is rewound on both the failure and the success path so the caller finds
            // it at the start again.
            stream.Position = 0;
            return Result.Fail($"Couldn't find {metadataFilePath} in the application package.");
        }

        using var entryStream = entry.Open();

        var result = _metadataSerializer.Deserialize<ApplicationMetadata>(entryStream);
        stream.Position = 0;

        return result != null
            ? Result.Ok(result)
            : Result.Fail("Couldn't read application Metadata.");
    }
}
