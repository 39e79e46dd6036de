/*
 * Supplies the base native-assemblies resolver with its source archive, built from the scenes of
 * the session currently being consumed. GetFile reads the session's scene list and turns it into
 * identifier and version pairs. The scenes processor then writes a zip of those scenes' native
 * assemblies into the destination stream given by the base class.
 */
using Microsoft.Extensions.Logging;
using System.IO.Abstractions;
using Lorronix.Library.File.Files;
using Lorronix.Library.Services.Scenes.NativeAssemblies;
using Lorronix.Library.Sessions.Services;

namespace Lorronix.Player.Library.Scenes;

/// <summary>
/// Player application implementation of <see cref="BaseScenesNativeAssembliesResolver"/>.
/// </summary>
internal sealed class ScenesNativeAssembliesResolver : BaseScenesNativeAssembliesResolver
{
    private readonly IScenesNativeAssembliesProcessor _scenesNativeAssembliesProcessor;
    private readonly ISessionConsumerService _sessionConsumerService;

    ///<inheritdoc />
    public ScenesNativeAssembliesResolver(IFileService fileService, IFileSystem fileSystem, ILogger<ScenesNativeAssembliesResolver> logger, IScenesNativeAssembliesProcessor scenesNativeAssembliesProcessor, ISessionConsumerService sessionConsumerService) : base(fileService, fileSystem, logger)
    {
        _scenesNativeAssembliesProcessor = scenesNativeAssembliesProcessor;
        _sessionConsumerService = sessionConsumerService;
    }
        
        
    /// <inheritdoc />
    protected override async Task<bool> GetFile(Stream destination, CancellationToken cancellationToken)
    {
        var scenes = _sessionConsumerService.Session?.Scenes;
        // When there is no session, or the session has no scene list, it returns false and writes
        // nothing to the destination.
        if (scenes == null)
        {
            return false;
        }
        // Only the identifier and version of each scene are passed on. An empty scene list still
        // reaches the processor and returns true.
        var scenesInfo = scenes.Select(s => (s.Identifier, s.Version)).ToArray();
        await _scenesNativeAssembliesProcessor.GetZipFile(scenesInfo, destination, cancellationToken);
        return true;
    }
}
