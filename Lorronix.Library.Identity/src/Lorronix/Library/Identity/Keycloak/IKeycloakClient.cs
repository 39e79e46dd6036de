/*
 * Declares an asynchronous contract for reading and writing string attributes by name, reporting
 * outcomes as FluentResults.
 */
using FluentResults;

namespace Lorronix.Library.Identity.Keycloak;

public interface IKeycloakClient
{
    Task<Result<IDictionary<string, string>>> ReadAttributes(IEnumerable<string> attributeNames,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns no value, only whether the write succeeded and why it failed.
    /// </summary>
    Task<ResultBase> WriteAttributes(IDictionary<string, string> attributes,
        CancellationToken cancellationToken);
}
