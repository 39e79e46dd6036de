using Lorronix.Metadata.Applications;

namespace Lorronix.Monitor.Library.Applications;

/// <summary>
///     Defines a map for applications.
/// </summary>
public interface IApplicationMap
{
    /// <summary>
    ///     Register an application.
    /// </summary>
    /// <param name="identifier">The application identifier.</param>
    /// <param name="applicationMetadata">The application metadata.</param>
    void Register(string identifier, ApplicationMetadata applicationMetadata);

    /// <summary>
    ///     Returns a resolved application by its identifier.
    /// </summary>
    /// <param name="identifier">The application identifier.</param>
    /// <returns>The application metadata.</returns>
    ApplicationMetadata Resolve(string identifier);
}
