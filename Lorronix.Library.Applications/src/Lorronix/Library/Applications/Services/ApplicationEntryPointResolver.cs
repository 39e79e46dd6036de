/*
 * Finds the executable an extracted application should launch. It reads metadata.yml from the
 * given directory, deserializes it into ApplicationMetadata, and returns the declared entry point,
 * or app.exe when none is declared.
 */
using System;
using Lorronix.Metadata;
using System.IO.Abstractions;
using Lorronix.Metadata.Applications;

namespace Lorronix.Library.Applications.Services;

public interface IApplicationEntryPointResolver
{
    Task<string> Resolve(string directoryPath, CancellationToken cancellationToken);
}

internal sealed class ApplicationEntryPointResolver : IApplicationEntryPointResolver
{
    private readonly IFileSystem _fileSystem;
    private readonly IMetadataSerializer _metadataSerializer;

    public ApplicationEntryPointResolver(IFileSystem fileSystem,
        IMetadataSerializer metadataSerializer)
    {
        _fileSystem = fileSystem;
        _metadataSerializer = metadataSerializer;
    }

    public async Task<string> Resolve(string directoryPath, CancellationToken cancellationToken)
    {
        // A missing metadata file makes OpenRead throw rather than falling back to the default
        // entry point.
        await using var stream = _fileSystem.File.OpenRead(_fileSystem.Path.Combine(directoryPath, "metadata.yml"));
        var metadata = _metadataSerializer.Deserialize<ApplicationMetadata>(stream);


        // Both a null and an empty EntryPoint fall back to app.exe, the same value as
        // Constants.DefaultEntryPoint.
        return !string.IsNullOrEmpty(metadata.EntryPoint) ? metadata.EntryPoint : "app.exe";
    }
}
