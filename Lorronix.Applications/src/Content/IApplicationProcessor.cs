/*
 * Prepares an application version, with or without an encryption key, and returns a result; Clear
 * targets one identifier-version pair and ClearAll targets all of them.
 */
using FluentResults;

namespace Lorronix.Applications.Content;

public interface IApplicationProcessor
{
    Task<ResultBase> Prepare(string identifier, string version, CancellationToken cancellationToken);

    Task<ResultBase> Prepare(string identifier, string version, string encryptionKey, CancellationToken cancellationToken);

    void ClearAll();

    void Clear(string identifier, string version);
}
