using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Library.Services.Scenes.NativeAssemblies;

/// <summary>
/// Defines the contract for processing native assemblies associated with installable scenes.
/// </summary>
/// <remarks>Implementations of this interface handle the retrieval of native assemblies for installable
/// scenes.</remarks>
public interface IScenesNativeAssembliesProcessor
{
    /// <summary>
    /// Builds a Zip file containing the native assemblies associated with installable scenes.
    /// </summary>
    /// <remarks> This method retrieves the native assemblies associated with the installable scenes and constructs
    /// a Zip file containing them. The Zip file is then written to the provided destination stream.
    /// </remarks>
    /// <param name="scenes">The identifiers and versions of the scenes.</param>
    /// <param name="destination">The stream to write the Zip file to.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
    Task GetZipFile(IEnumerable<(string identifier, string version)> scenes, Stream destination, CancellationToken cancellationToken);
}
